using System;
using System.Collections;
using System.Data;

using Teltavik.Slp.ScaleDb;
using Teltavik.Slp.Setup;

namespace Teltavik.Slp.SlpApp
{
    /// <summary>
    /// Main application database. Every table is registered by AddTables under its SlpDataTableId,
    /// so m_aTables[(int)SlpDataTableId.X] is the table X. Child tables (ids from 501) are also
    /// attached to their parent's server table, in the order the parent expects them (the PLU
    /// table takes the price zone table first, then the price masters). Ids without a table class
    /// stay null in m_aTables. Every table field stays null until AddTables runs.
    /// </summary>
    public class SlpAppDb : SlpDb
    {
        public PluTable                      m_tablePlus;
        public MsgTextTable[]                m_tableMsgTexts = new MsgTextTable[(int)MsgTextType.MsgTextType_End];
        public StoreTable                    m_tableStores;
        public MemoPresetTable               m_tableMemoPresets;
        public KeyboardTable                 m_tableKeyboards;
        public KeyboardKeyTable              m_tableKeyboardKeys;
        public OperatorTable                 m_tableOperators;
        public ScrollMsgTable                m_tableScrollMsg;
        public TrayTable                     m_tableTrays;
        public PriceChangeTable              m_tablePriceChanges;
        public PriceChangePluTable           m_tablePriceChangePlus;
        public CampaignTable                 m_tableCampaigns;
        public LabelBatchTable               m_tableLabelBatch;
        public PromotionTable                m_tablePromotion;
        public IndexPresetsTable             m_tableIndexPresets;
        public CategoryPresetsTable          m_tableCategoryPresets;
        public SrPresetsTable                m_tableSrPresets;
        public SrPresetKeyTable              m_tableSrPresetKeys;
        public ConfigDataSetTable            m_tableConfigDataSets;
        public LabelFormatTable              m_tableLabelFormats;
        public ScaleConfigTable              m_tableScaleConfigs;
        public LogoTable                     m_tableLogos;
        public FieldTitleTable               m_tableFieldTitles;
        public Uni7PresetsTable              m_tableUni7Presets;
        public Uni7PresetKeyTable            m_tableUni7PresetKeys;
        public UnitTypeTable                 m_tableUnitTypes;
        public Uni7SelfPresetsTable          m_tableUni7SelfPresets;
        public Uni7SelfServicePresetKeyTable m_tableUni7SelfPresetKeys;
        public TableMenuProtectedPas         m_tableMenuProtect;
        public CassettesTable                m_tableCassettes;
        public TableCurrency                 m_tableCurrency;
        public SchemeTable                   m_tableSchemes;
        public SchemeTextTable               m_tableSchemeText;
        public GenTable                      m_tableGen;
        public LookupTable                   m_tableLookup;
        public LookupDataTable               m_tableLookupData;
        public CookingTmTable                m_tableCookingTime;
        public TraceabilityTable             m_tableTraceability;
        public TraceabilityDataTable         m_tableTraceabilityData;
        public TableSalesTransactionData     m_tableTableSalesTransactionData;
        public CouponPriceTable              m_tableCouponPrice;
        public SystemMasterOneTable          m_tableSystemMasterOne;
        public SystemMasterTwoTable          m_tableSystemMasterTwo;
        public PrintPositionTable            m_tablePrintPosition;
        public TaxTable                      m_tableTax;
        public ReceiptDescriptionsTable      m_tableReceiptDescription;
        public WMNANOTrayTable               m_tableWMNANOTray;
        public WMAITrayTable                 m_tableWMAITray;
        public SchedulerTable                m_tableScheduler;
        public Net4ImageTable                m_tableNet4Images;
        public MemoPresetWMAITable           m_tableWMAIMemoPresets;
        public Net4PresetsTable              m_tableNet4Presets;
        public Net4PresetKeyTable            m_tableNet4PresetKeys;
        public Net4PresetDefLayoutTable      m_tableNet4PresetDefLayout;
        public Net4DefLayoutAssignTable      m_tableNet4DefLayoutAssign;
        public Uni3PresetsTable              m_tableUni3Presets;
        public Uni3PresetKeyTable            m_tableUni3PresetKeys;
        public Uni3SelfPresetsTable          m_tableUni3SelfPresets;
        public Uni3SelfServicePresetKeyTable m_tableUni3SelfPresetKeys;
        public IzItemTable                   m_tableItem;
        public IzTableBlend                  m_tableBlend;
        public IzTableBlendData              m_tableBlendData;
        public IzTableFreeMsg1               m_tableIzFreeMsg1;
        public IzTableFreeMsg2               m_tableIzFreeMsg2;
        public IzTableFreeMsg3               m_tableIzFreeMsg3;
        public IzTableFreeMsg4               m_tableIzFreeMsg4;
        public IzTableFreeMsg5               m_tableIzFreeMsg5;
        public IzTableManufacturer           m_tableIzManufacturer;
        public IzTableTare                   m_tableIzTare;
        public IzTableOperator               m_tableIzOperator;
        public IzTableInstruction            m_tableIzInstruction;
        public ScaleConfigAdjustTable        m_tableScaleConfigAdjust;
        public RankMasterTable               m_tableRankMaster;
        public AllergenTable                 m_tableAllergen;
        public AllergenItemsTable            m_tableAllergenItems;
        public CustomTextTable               m_tableCustomText;
        public CustomerTable                 m_tableCustomers;
        public CustomerItemsTable            m_tableCustomerItems;
        public NutritionTable                m_tableNutrition;
        public NutritionUSATable             m_tableNutritionUSA;
        public CustomBarcodeTable            m_tableCustomBarcode;
        public ExchangeRateTable             m_tableExchangeRate;
        public Uni8ImageTable                m_tableUni8Images;
        public Uni10ImageTable               m_tableUni10Images;
        public SrKeyImageTable               m_tableSrKeyImages;
        public Uni7KeyImageTable             m_tableUni7KeyImages;
        public WMMICROTrayTable              m_tableWMMICROTray;
        public PriceZoneTable                m_tablePriceZone;

        public SlpAppDb(SlpDbDef dbDef)
            : base(dbDef)
        {
        }

        public override int CurrentVersion
        {
            get { return (int)SlpDbVersion.Version476; }
        }

        /// <summary>
        /// Every stored version from 1.0 up to the current one can be converted on open.
        /// </summary>
        public override bool IsCompatibleVersion(int nVersion)
        {
            return nVersion >= (int)SlpDbVersion.Version1 && nVersion <= CurrentVersion;
        }

        /// <summary>
        /// Registers one table under its id and table name with its key columns. A child table is
        /// also added to its parent's list of children.
        /// </summary>
        private SlpDbServerTable AddAppTable(SlpDbTable dbTable, SlpDataTableId nTableId, string sName,
            string sIndexName, string[] sAdditionalIndexNames, SlpDataTableId nParentTableId)
        {
            SlpDbServerTable dbServerTable = AddTable(dbTable, (int)nTableId, sName, sIndexName,
                sAdditionalIndexNames, nParentTableId == SlpDataTableId.none ? -1 : (int)nParentTableId, CurrentVersion);
            dbTable.ServerTable = dbServerTable;

            if (nParentTableId != SlpDataTableId.none)
            {
                GetServerTable((int)nParentTableId).m_clientTable.AddChildTable(dbServerTable);
            }
            return dbServerTable;
        }

        private SlpDbServerTable AddAppTable(SlpDbTable dbTable, SlpDataTableId nTableId, string sIndexName, params string[] sAdditionalIndexNames)
        {
            return AddAppTable(dbTable, nTableId, nTableId.ToString(), sIndexName,
                sAdditionalIndexNames.Length > 0 ? sAdditionalIndexNames : null, SlpDataTableId.none);
        }

        private SlpDbServerTable AddChildAppTable(SlpDbTable dbTable, SlpDataTableId nTableId, SlpDataTableId nParentTableId, string sIndexName, params string[] sAdditionalIndexNames)
        {
            return AddAppTable(dbTable, nTableId, nTableId.ToString(), sIndexName,
                sAdditionalIndexNames.Length > 0 ? sAdditionalIndexNames : null, nParentTableId);
        }

        public void AddTables()
        {
            // PLU and its child tables: price zones first, then price masters 2 to 5, the WPL
            // price masters and the delivery trucks.
            m_tablePlus = new PluTable();
            AddAppTable(m_tablePlus, SlpDataTableId.PLU, "Plus", "Plu_No", null, SlpDataTableId.none);

            m_tablePriceZone = new PriceZoneTable();
            AddChildAppTable(m_tablePriceZone, SlpDataTableId.PriceZone, SlpDataTableId.PLU, "Plu_No", "PriceZone", "FieldId");
            m_tablePlus.m_tablePriceZone = m_tablePriceZone;

            for (SlpDataTableId id = SlpDataTableId.PriceMaster2; id <= SlpDataTableId.PriceMaster5; id++)
            {
                AddChildAppTable(new PriceMasterTable(), id, SlpDataTableId.PLU, "Plu_No");
            }
            for (SlpDataTableId id = SlpDataTableId.WplPriceMaster2; id <= SlpDataTableId.WplPriceMaster15; id++)
            {
                AddChildAppTable(new WplPriceMasterTable(), id, SlpDataTableId.PLU, "Plu_No");
            }
            for (SlpDataTableId id = SlpDataTableId.DeliveryTruck2; id <= SlpDataTableId.DeliveryTruck4; id++)
            {
                AddChildAppTable(new DeliveryTruckTable(), id, SlpDataTableId.PLU, "Plu_No");
            }

            // Message tables: SlpDataTableId is the MsgTextType plus one.
            for (MsgTextType nType = MsgTextType.ExtraMsg1; nType < MsgTextType.MsgTextType_End; nType++)
            {
                m_tableMsgTexts[(int)nType] = new MsgTextTable(nType);
                AddAppTable(m_tableMsgTexts[(int)nType], (SlpDataTableId)((int)nType + 1), "Message_No");
            }

            m_tableStores = new StoreTable();
            AddAppTable(m_tableStores, SlpDataTableId.StoreSettings, "Store_No");

            m_tableMemoPresets = new MemoPresetTable();
            AddAppTable(m_tableMemoPresets, SlpDataTableId.MemoPresets, "Keyboard_No");

            m_tableKeyboards = new KeyboardTable();
            AddAppTable(m_tableKeyboards, SlpDataTableId.Keyboard, "Keyboard_No");
            m_tableKeyboardKeys = new KeyboardKeyTable();
            AddChildAppTable(m_tableKeyboardKeys, SlpDataTableId.KeyboardKeys, SlpDataTableId.Keyboard, "Keyboard_No", "KeyNo");
            m_tableKeyboards.m_tableKeyboardKeys = m_tableKeyboardKeys;

            m_tableOperators = new OperatorTable();
            AddAppTable(m_tableOperators, SlpDataTableId.Operators, "Operator_No");

            m_tableScrollMsg = new ScrollMsgTable();
            AddAppTable(m_tableScrollMsg, SlpDataTableId.ScrollMsg, "Message_No");

            m_tableTrays = new TrayTable();
            AddAppTable(m_tableTrays, SlpDataTableId.Tray, "Tray_No");

            m_tablePriceChanges = new PriceChangeTable();
            AddAppTable(m_tablePriceChanges, SlpDataTableId.PriceChanges, "PriceChangeNo");
            m_tablePriceChangePlus = new PriceChangePluTable();
            AddChildAppTable(m_tablePriceChangePlus, SlpDataTableId.PriceChangePlus, SlpDataTableId.PriceChanges, "PriceChangeNo", "PluNo", "PriceZone");
            m_tablePriceChanges.m_tablePriceChangePlus = m_tablePriceChangePlus;

            m_tableCampaigns = new CampaignTable();
            AddAppTable(m_tableCampaigns, SlpDataTableId.Campaigns, "Camp_No");

            m_tableLabelBatch = new LabelBatchTable();
            AddAppTable(m_tableLabelBatch, SlpDataTableId.LabelBatch, "Batch_No");

            m_tablePromotion = new PromotionTable();
            AddAppTable(m_tablePromotion, SlpDataTableId.Promotion, "PluNo", "StartDate");

            m_tableIndexPresets = new IndexPresetsTable();
            AddAppTable(m_tableIndexPresets, SlpDataTableId.IndexPresets, "Keyboard_No");
            m_tableCategoryPresets = new CategoryPresetsTable();
            AddAppTable(m_tableCategoryPresets, SlpDataTableId.CategoryPresets, "Keyboard_No");

            m_tableSrPresets = new SrPresetsTable();
            AddAppTable(m_tableSrPresets, SlpDataTableId.SrPresets, "Keyboard_No");
            m_tableSrPresetKeys = new SrPresetKeyTable();
            AddChildAppTable(m_tableSrPresetKeys, SlpDataTableId.SrPresetKeys, SlpDataTableId.SrPresets, "Keyboard_No", "PageNo", "KeyNo");
            m_tableSrPresets.m_tableSrPresetKeys = m_tableSrPresetKeys;

            // The configuration tables hold one set of rows per data set.
            m_tableConfigDataSets = new ConfigDataSetTable();
            AddAppTable(m_tableConfigDataSets, SlpDataTableId.ConfigDataSet, "DataSet_No");

            m_tableLabelFormats = new LabelFormatTable();
            AddAppTable(m_tableLabelFormats, SlpDataTableId.LabelFormat, "Label_No", "DataSet_No");
            m_tableLabelFormats.m_ConfigDataSetTable = m_tableConfigDataSets;

            m_tableScaleConfigs = new ScaleConfigTable();
            AddAppTable(m_tableScaleConfigs, SlpDataTableId.ScaleConfig, "Config_No", "DataSet_No");
            m_tableScaleConfigs.m_ConfigDataSetTable = m_tableConfigDataSets;

            m_tableLogos = new LogoTable();
            AddAppTable(m_tableLogos, SlpDataTableId.Logos, "Logo_No", "DataSet_No");
            m_tableLogos.m_ConfigDataSetTable = m_tableConfigDataSets;

            m_tableFieldTitles = new FieldTitleTable();
            AddAppTable(m_tableFieldTitles, SlpDataTableId.FieldTitles, "Title_No", "DataSet_No");
            m_tableFieldTitles.m_ConfigDataSetTable = m_tableConfigDataSets;

            m_tableUni7Presets = new Uni7PresetsTable();
            AddAppTable(m_tableUni7Presets, SlpDataTableId.Uni7Presets, "KeyboardNo");
            m_tableUni7PresetKeys = new Uni7PresetKeyTable();
            AddChildAppTable(m_tableUni7PresetKeys, SlpDataTableId.Uni7PresetKeys, SlpDataTableId.Uni7Presets, "KeyboardNo", "KeyboardType", "PageNo", "KeyNo");
            m_tableUni7Presets.m_tableUni7PresetKeys = m_tableUni7PresetKeys;

            m_tableUnitTypes = new UnitTypeTable();
            AddAppTable(m_tableUnitTypes, SlpDataTableId.UnitType, "Unit_No");

            m_tableUni7SelfPresets = new Uni7SelfPresetsTable();
            AddAppTable(m_tableUni7SelfPresets, SlpDataTableId.Uni7SelfPresets, "KeyboardNo");
            m_tableUni7SelfPresetKeys = new Uni7SelfServicePresetKeyTable();
            AddChildAppTable(m_tableUni7SelfPresetKeys, SlpDataTableId.Uni7SelfServicePresetKeys, SlpDataTableId.Uni7SelfPresets, "KeyboardNo", "KeyboardType", "PageNo", "KeyNo");
            m_tableUni7SelfPresets.m_tableUni7SelfPresetKeys = m_tableUni7SelfPresetKeys;

            m_tableMenuProtect = new TableMenuProtectedPas();
            AddAppTable(m_tableMenuProtect, SlpDataTableId.MenuProtect, "Menu_No");

            // The cassette rows are kept in "Cassettes" (see ConvertTableByRestore).
            m_tableCassettes = new CassettesTable();
            AddAppTable(m_tableCassettes, SlpDataTableId.Cassette, "Cassettes", "GroupNo", new string[] { "CassetteNo" }, SlpDataTableId.none);

            m_tableCurrency = new TableCurrency();
            AddAppTable(m_tableCurrency, SlpDataTableId.Currency, "CurrencyNo");

            m_tableSchemes = new SchemeTable();
            AddAppTable(m_tableSchemes, SlpDataTableId.Scheme, "Scheme_No");
            m_tableSchemeText = new SchemeTextTable();
            AddChildAppTable(m_tableSchemeText, SlpDataTableId.SchemeText, SlpDataTableId.Scheme, "Scheme_No", "TextNo");
            m_tableSchemes.m_tableSchemeText = m_tableSchemeText;

            m_tableGen = new GenTable();
            AddAppTable(m_tableGen, SlpDataTableId.Gen, "GenNo");

            m_tableLookup = new LookupTable();
            AddAppTable(m_tableLookup, SlpDataTableId.Lookup, "AttributeId");
            m_tableLookupData = new LookupDataTable();
            AddAppTable(m_tableLookupData, SlpDataTableId.LookupData, "AttributeId", "LookupData");

            m_tableCookingTime = new CookingTmTable();
            AddAppTable(m_tableCookingTime, SlpDataTableId.CookingTime, "CookingTimeNo");

            m_tableTraceability = new TraceabilityTable();
            AddAppTable(m_tableTraceability, SlpDataTableId.Traceability, "LotNo");
            m_tableTraceabilityData = new TraceabilityDataTable();
            AddChildAppTable(m_tableTraceabilityData, SlpDataTableId.TraceabilityData, SlpDataTableId.Traceability, "LotNo", "UnitNo");
            m_tableTraceability.m_tabletraceabilitydata = m_tableTraceabilityData;

            m_tableTableSalesTransactionData = new TableSalesTransactionData();
            AddAppTable(m_tableTableSalesTransactionData, SlpDataTableId.SalesTransactionData, "TransactionNo");

            m_tableCouponPrice = new CouponPriceTable();
            AddAppTable(m_tableCouponPrice, SlpDataTableId.CouponPrice, "CouponNo");

            m_tableSystemMasterOne = new SystemMasterOneTable();
            AddAppTable(m_tableSystemMasterOne, SlpDataTableId.SystemMasterOne, "Record_No");
            m_tableSystemMasterTwo = new SystemMasterTwoTable();
            AddAppTable(m_tableSystemMasterTwo, SlpDataTableId.SystemMasterTwo, "Record_No");

            m_tablePrintPosition = new PrintPositionTable();
            AddAppTable(m_tablePrintPosition, SlpDataTableId.PrintPosition, "Tray_No", "Printer_No");

            m_tableTax = new TaxTable();
            AddAppTable(m_tableTax, SlpDataTableId.Tax, "TaxNo");

            m_tableReceiptDescription = new ReceiptDescriptionsTable();
            AddAppTable(m_tableReceiptDescription, SlpDataTableId.ReceiptDescription, "Record_No");

            m_tableWMNANOTray = new WMNANOTrayTable();
            AddAppTable(m_tableWMNANOTray, SlpDataTableId.WMNANOTray, "TrayNo", "ScaleId");
            m_tableWMAITray = new WMAITrayTable();
            AddAppTable(m_tableWMAITray, SlpDataTableId.WMAITray, "TrayNo", "ScaleId");

            m_tableScheduler = new SchedulerTable();
            AddAppTable(m_tableScheduler, SlpDataTableId.Scheduler, "SchedulerNo");

            m_tableNet4Images = new Net4ImageTable();
            AddAppTable(m_tableNet4Images, SlpDataTableId.Net4Image, "ImageNo");

            m_tableWMAIMemoPresets = new MemoPresetWMAITable();
            AddAppTable(m_tableWMAIMemoPresets, SlpDataTableId.WMAIMemoPresets, "Keyboard_No");

            m_tableNet4Presets = new Net4PresetsTable();
            AddAppTable(m_tableNet4Presets, SlpDataTableId.Net4Presets, "KeyboardNo");
            m_tableNet4PresetKeys = new Net4PresetKeyTable();
            AddChildAppTable(m_tableNet4PresetKeys, SlpDataTableId.Net4PresetKeys, SlpDataTableId.Net4Presets, "KeyboardNo", "KeyId");
            m_tableNet4PresetDefLayout = new Net4PresetDefLayoutTable();
            AddChildAppTable(m_tableNet4PresetDefLayout, SlpDataTableId.Net4PresetDefLayout, SlpDataTableId.Net4Presets, "KeyboardNo", "KeyId");
            m_tableNet4DefLayoutAssign = new Net4DefLayoutAssignTable();
            AddChildAppTable(m_tableNet4DefLayoutAssign, SlpDataTableId.Net4DefLayoutAssign, SlpDataTableId.Net4Presets, "KeyboardNo", "KeyLocation");
            m_tableNet4Presets.m_tableNet4PresetKey = m_tableNet4PresetKeys;
            m_tableNet4Presets.m_tableNet4PresetDefLayout = m_tableNet4PresetDefLayout;

            m_tableUni3Presets = new Uni3PresetsTable();
            AddAppTable(m_tableUni3Presets, SlpDataTableId.Uni3Presets, "KeyboardNo");
            m_tableUni3PresetKeys = new Uni3PresetKeyTable();
            AddChildAppTable(m_tableUni3PresetKeys, SlpDataTableId.Uni3PresetKeys, SlpDataTableId.Uni3Presets, "KeyboardNo", "KeyboardType", "PageNo", "KeyNo");

            m_tableUni3SelfPresets = new Uni3SelfPresetsTable();
            AddAppTable(m_tableUni3SelfPresets, SlpDataTableId.Uni3SelfPresets, "KeyboardNo");
            m_tableUni3SelfPresetKeys = new Uni3SelfServicePresetKeyTable();
            AddChildAppTable(m_tableUni3SelfPresetKeys, SlpDataTableId.Uni3SelfServicePresetKeys, SlpDataTableId.Uni3SelfPresets, "KeyboardNo", "KeyboardType", "PageNo", "KeyNo");
            m_tableUni3SelfPresets.m_tableUni3SelfPresetKeys = m_tableUni3SelfPresetKeys;

            // IZ tables; the blend data of versions before 469 get their OrderNo on conversion
            // (SlpDb.SaveDbAsJet sorts them by BlendNo and ItemNo).
            m_tableItem = new IzItemTable();
            AddAppTable(m_tableItem, SlpDataTableId.IzItem, "ItemNo");
            m_tableBlend = new IzTableBlend();
            AddAppTable(m_tableBlend, SlpDataTableId.IzBlend, "BlendNo");
            m_tableBlendData = new IzTableBlendData();
            AddChildAppTable(m_tableBlendData, SlpDataTableId.IzBlendData, SlpDataTableId.IzBlend, "BlendNo", "ItemNo", "OrderNo");
            m_tableIzFreeMsg1 = new IzTableFreeMsg1();
            AddAppTable(m_tableIzFreeMsg1, SlpDataTableId.IzFreeMsg1, m_tableIzFreeMsg1.m_sCallNoColName);
            m_tableIzFreeMsg2 = new IzTableFreeMsg2();
            AddAppTable(m_tableIzFreeMsg2, SlpDataTableId.IzFreeMsg2, m_tableIzFreeMsg2.m_sCallNoColName);
            m_tableIzFreeMsg3 = new IzTableFreeMsg3();
            AddAppTable(m_tableIzFreeMsg3, SlpDataTableId.IzFreeMsg3, m_tableIzFreeMsg3.m_sCallNoColName);
            m_tableIzFreeMsg4 = new IzTableFreeMsg4();
            AddAppTable(m_tableIzFreeMsg4, SlpDataTableId.IzFreeMsg4, m_tableIzFreeMsg4.m_sCallNoColName);
            m_tableIzFreeMsg5 = new IzTableFreeMsg5();
            AddAppTable(m_tableIzFreeMsg5, SlpDataTableId.IzFreeMsg5, m_tableIzFreeMsg5.m_sCallNoColName);
            m_tableIzManufacturer = new IzTableManufacturer();
            AddAppTable(m_tableIzManufacturer, SlpDataTableId.IzManufacturer, "ManufacturerNo");
            m_tableIzTare = new IzTableTare();
            AddAppTable(m_tableIzTare, SlpDataTableId.IzTare, "TareNo");
            m_tableIzOperator = new IzTableOperator();
            AddAppTable(m_tableIzOperator, SlpDataTableId.IzOperator, "OperatorNo");
            m_tableIzInstruction = new IzTableInstruction();
            AddAppTable(m_tableIzInstruction, SlpDataTableId.IzInstruction, "No");

            m_tableScaleConfigAdjust = new ScaleConfigAdjustTable();
            AddAppTable(m_tableScaleConfigAdjust, SlpDataTableId.ScaleConfigAdjust, "Config_No");
            m_tableScaleConfigAdjust.m_ConfigDataSetTable = m_tableConfigDataSets;

            m_tableRankMaster = new RankMasterTable();
            AddAppTable(m_tableRankMaster, SlpDataTableId.RankMaster, "RankMaster_No");

            m_tableAllergen = new AllergenTable();
            AddAppTable(m_tableAllergen, SlpDataTableId.Allergen, "Table_Id");
            m_tableAllergenItems = new AllergenItemsTable();
            AddAppTable(m_tableAllergenItems, SlpDataTableId.AllergenItems, "RecordNo");

            m_tableCustomText = new CustomTextTable();
            AddAppTable(m_tableCustomText, SlpDataTableId.CustomText, "TextNo");

            m_tableCustomers = new CustomerTable();
            AddAppTable(m_tableCustomers, SlpDataTableId.Customer, "CustomerNo");
            m_tableCustomerItems = new CustomerItemsTable();
            AddChildAppTable(m_tableCustomerItems, SlpDataTableId.CustomerItems, SlpDataTableId.Customer, "CustomerNo", "SeqNo");
            m_tableCustomers.m_tableCustomerItems = m_tableCustomerItems;

            m_tableNutrition = new NutritionTable();
            AddAppTable(m_tableNutrition, SlpDataTableId.Nutrition, "Nutrition_No");

            m_tableNutritionUSA = new NutritionUSATable();
            AddAppTable(m_tableNutritionUSA, SlpDataTableId.NutritionUSA, "Nutrition_No");

            m_tableCustomBarcode = new CustomBarcodeTable();
            AddAppTable(m_tableCustomBarcode, SlpDataTableId.CustomBarcode, "ComboCodeNo", "ComboCodeDataNo");

            m_tableExchangeRate = new ExchangeRateTable();
            AddAppTable(m_tableExchangeRate, SlpDataTableId.ExchangeRate, "RecNo");

            m_tableUni8Images = new Uni8ImageTable();
            AddAppTable(m_tableUni8Images, SlpDataTableId.Uni8Image, "ImageNo");
            m_tableUni10Images = new Uni10ImageTable();
            AddAppTable(m_tableUni10Images, SlpDataTableId.Uni10Image, "ImageNo");
            m_tableSrKeyImages = new SrKeyImageTable();
            AddAppTable(m_tableSrKeyImages, SlpDataTableId.SrKeyImage, "ImageNo");
            m_tableUni7KeyImages = new Uni7KeyImageTable();
            AddAppTable(m_tableUni7KeyImages, SlpDataTableId.Uni7KeyImage, "ImageNo");

            m_tableWMMICROTray = new WMMICROTrayTable();
            AddAppTable(m_tableWMMICROTray, SlpDataTableId.WMMICROTray, "TrayNo", "ScaleId");

            // The PLU table reads the texts linked to a PLU from these tables.
            m_tablePlus.m_IngredTable = GetServerTable((int)SlpDataTableId.Ingredients);
            m_tablePlus.m_AllergenTable = GetServerTable((int)SlpDataTableId.Allergen);
            m_tablePlus.m_CustomTextTable = GetServerTable((int)SlpDataTableId.CustomText);
            m_tablePlus.m_NutrtionUSATable = GetServerTable((int)SlpDataTableId.NutritionUSA);
        }

        /// <summary>
        /// Called when a user's session leaves the database: every table finishes the changes that
        /// it queued for the user.
        /// </summary>
        public void OnCloseDb(string sUserName)
        {
            foreach (SlpDbServerTable sdbTable in m_aTables)
            {
                if (sdbTable != null && sdbTable.m_clientTable != null)
                {
                    sdbTable.m_clientTable.OnModifyEnd(sUserName);
                }
            }
        }

        /// <summary>
        /// Returns the PLUs that have a price change, keyed by PLU number, each with the list of
        /// its price change numbers. A batch's own price change rows are used when a batch is
        /// given. No campaign PLU table (CampaignPlus) is registered in this database, so
        /// htCampaignPlus stays empty.
        /// </summary>
        public SlpErrCode GetPriceChangePlus(SlpBatch theBatch, out Hashtable htCampaignPlus, out Hashtable htPriceChangePlus)
        {
            htCampaignPlus = new Hashtable();
            htPriceChangePlus = new Hashtable();

            SlpDbServerTable table = GetServerTable((int)SlpDataTableId.PriceChangePlus);
            if (table == null)
                return SlpErrCode.InvalidTableName;

            DataTable dataTable = theBatch != null
                ? theBatch.GetBatchDataTable((int)SlpDataTableId.PriceChangePlus)
                : table.GetDataTable();
            if (dataTable == null)
                return SlpErrCode.OK;

            foreach (DataRow row in dataTable.Rows)
            {
                if (row.RowState == DataRowState.Deleted)
                    continue;

                int nPluNo = table.m_clientTable.GetNumericValue(row, (int)PRICECHANGE_PLU_FIELDS.PLUNO);
                ArrayList aPriceChangeNos = (ArrayList)htPriceChangePlus[nPluNo];
                if (aPriceChangeNos == null)
                {
                    aPriceChangeNos = new ArrayList();
                    htPriceChangePlus[nPluNo] = aPriceChangeNos;
                }
                aPriceChangeNos.Add(table.m_clientTable.GetNumericValue(row, (int)PRICECHANGE_PLU_FIELDS.PRICECHANGE_NO));
            }
            return SlpErrCode.OK;
        }
    }
}
