namespace Teltavik.Slp.SlpApp
{
    /// <summary>
    /// Implicit 0-based numbering. The index in each trailing comment must match the member's
    /// position, so inserting a member shifts every later index and makes those comments stale.
    /// </summary>
    public enum SALES_TRANSACTION_DATA_FIELDS : int
    {
        TRANSACTIONNO,				//	0	INT32
        LINETYPE,				//	1	INT32
        MACHINENO,				//	2	INT32
        ITEMCODE,				//	3	Text
        STORENO,				//	4	INT32
        OPERATORNAME,			//	5	Text
        DATATYPE,				//	6	INT16
        OPERATIONFALG,			//	7	INT16
        PRODUCTIONDATA,			//	8	Text
        PRODUCTIONTIME,			//	9	Text
        DEPARTMENT,				//	10	INT32
        SCALE_ID,				//	11	INT32
        RECEIPTNO,				//	12	INT32
        OPERATORNO,				//	13	INT32
        TOTALPRICE,				//	14	INT32
        PLUNO,					//	15	INT32
        PRIMARYCURRENCY,		//	16	Currency
        SECONDARYCURRENCY,		//	17	Currency
        SALESMODE,				//	18	INT32
        WEIGHTUNIT,				//	19	INT32
        WEIGHT,					//	20	Decimal
        UNITPRICE,				//	21	Currency
        FIXEDPRICE,				//	22	Currency
        PRICE,					//	23	Currency
        MARKDOWNPRICE,			//	24	INT32
        MARKDOWNFLAG,			//	25	INT32
        MARKDOWNAMOUNT,			//	26	INT32
        SALESQUANTITY,			//	27	INT32
        PACKQUANTITY,			//	28	INT32
        UNITS,					//	29	INT32
        FIXEDWEIGHT,			//	30	INT32
        DISCOUNTPRICE,			//	31	INT32
        POINTBYITEM,			//	32	INT32
        NOOFMULTIPLY,			//	33	INT32
        COST,					//	34	Currency
        TAXRATIO,				//	35	INT32
        TAXTYPE,				//	36	INT32
        COMMODITYNAME,			//	37	Text
        EXTRAMESSAGE1,			//	38	Text
        POPMESSAGE,				//	39	Text
        POINTFLAG,				//	40	INT32
        POINTTYPE,				//	41	INT32
        POINTS,					//	42	INT32
        NOOFTOTALITEM,			//	43	INT32
        TOTALPRICEAFTER,		//	44	Currency
        SUBTOTALPRICE,			//	45	Currency
        TOTALTAXAMOUNT,			//	46	Currency
        TOTALPRICEOFNO,			//	47	Currency
        TOTALPRICEOFTAXEXCL,	//	48	Currency
        TOTALTAXEXCL,			//	49	Currency
        TOTALPRICEOFTAXINCL,	//	50	Currency
        TOTALTAXINCL,			//	51	Currency
        CASH,					//	52	Currency
        CACHAFTER,				//	53	Currency
        COUPONAMOUNT,			//	54	Currency
        COUPONAMOUNTAFTER,		//	55	Currency
        CREDITSALE,				//	56	Currency
        CREDITSALEAFTER,		//	57	Currency
        OTHERTHANCASH,			//	58	Currency
        OTHERTHANCASHAFTER,		//	59	Currency
        POINTTOTAL,				//	60	INT32
        AMOUNTTENDERED,			//	61	Currency
        AMOUNTTENDEREDAFTER,	//	62	Currency
        CHANGE,					//	63	Currency
        CHANGEAFTER,			//	64	Currency
        HEADERTITLE,			//	65	Text
        FOOTERTITLE,			//	66	Text
        BARCODETYPE,			//	67	INT32
        BARCODEOCR,				//	68	INT32
        CURRENCYMODE,			//	69	INT32
        STARTDATE,              //	70	INT32
        ENDDATE,                //  71  INT32
        EXCHANGERATE,           //  72	Currency
        DECIMALPOSITION,        //  73  INT32

        /// <summary>
        /// The blank lines only group the members. Numbering continues without a gap, so RECORDNO
        /// is 74.
        /// </summary>
        RECORDNO,				//	74	INT64
        SUBTOTALCHARGE,			//	75	Currency
        SERVICECHARGE,			//	76	Currency
        SERVICECHARGEFLAG,		//	77	INT32
        SUBTOTALDISPRICE,		//	78	Currency
        SUBTOTALDISVALUE,		//	79	Currency
        SUBTOTALDISFLAG,		//	80	INT32
        TRACEFLAG,				//	81	INT32
        TRACELOTNO,				//	82	Text
        TRACEBOMTITLE,			//	83	Text
        TRACEBOMCOUNTRY,		//	84	Text
        TRACEBOMFACTORY,		//	85	Text
        TRACEBREEDTITLE,		//	86	Text
        TRACEBREEDCOUNTRY,		//	87	Text
        TRACEBREEDFACTORY,		//	88	Text
        TRACEBREED2TITLE,		//	89	Text
        TRACEBREED2COUNTRY,		//	90	Text
        TRACEBREED2FACTORY,		//	91	Text
        TRACESLAUGTITLE,		//	92	Text
        TRACESLAUGCOUNTRY,		//	93	Text
        TRACESLAUGFACTORY,		//	94	Text
        TRACECUTTITLE,			//	95	Text
        TRACECUTCOUNTRY,		//	96	Text
        TRACECUTFACTORY,		//	97	Text
        RETURNSALESMACHINENO,	//	98	Int32
        RETURNSALESDEPARTNO,	//	99  Int32
        RETURNSALESPRODDATE,	//	100 Text
        RETURNSALESPRODTIME,	//	101 Text
        RETURNSALESRECEIPTNO,	//	102 Int32
        RETURNSALESOPNO,		//	103 Int32

        /// <summary>
        /// TAXNO0 through TAXNO9 each take three consecutive slots. For tax number n, the ratio
        /// sits at 107+3n, the second member at 108+3n and the total at 109+3n. For example,
        /// TAXNO9RATIO is at 134.
        /// </summary>
        TAXPRICE,				//	104 Currency
        TAXNO,					//	105 Int32
        TAXPRINTFLAG,			//	106 Int32
        TAXNO0RATIO,			//	107 Int32
        /// <summary>
        /// TAXNO0 uses a TYPE member where the other tax numbers use FLAG. It still occupies the
        /// same middle slot of its group.
        /// </summary>
        TAXNO0TYPE,				//	108 Int32
        TAXNO0TOTALPRICE,		//	109	Currency
        TAXNO1RATIO,			//	110	Int32
        TAXNO1FLAG,				//	111	Int32
        TAXNO1TOTALPRICE,		//	112	Currency
        TAXNO2RATIO,			//	113	Int32
        TAXNO2FLAG,				//	114	Int32
        TAXNO2TOTALPRICE,		//	115	Currency
        TAXNO3RATIO,			//	116	Int32
        TAXNO3FLAG,				//	117	Int32
        TAXNO3TOTALPRICE,		//	118	Currency
        TAXNO4RATIO,			//	119	Int32
        TAXNO4FLAG,				//	120	Int32
        TAXNO4TOTALPRICE,		//	121	Currency
        TAXNO5RATIO,			//	122	Int32
        TAXNO5FLAG,				//	123	Int32
        TAXNO5TOTALPRICE,		//	124	Currency
        TAXNO6RATIO,			//	125	Int32
        TAXNO6FLAG,				//	126	Int32
        TAXNO6TOTALPRICE,		//	127	Currency
        TAXNO7RATIO,			//	128	Int32
        TAXNO7FLAG,				//	129	Int32
        TAXNO7TOTALPRICE,		//	130	Currency
        TAXNO8RATIO,			//	131	Int32
        TAXNO8FLAG,				//	132	Int32
        TAXNO8TOTALPRICE,		//	133	Currency
        TAXNO9RATIO,			//	134	Int32
        TAXNO9FLAG,				//	135	Int32
        TAXNO9TOTALPRICE,		//	136	Currency
        RECEIPTBARPRINT,		//	137	Int32

        PAIDCURRENCY,           //  138 Currency
        /// <summary>
        /// Each PRO group has five fields. Group k starts with its weight at 134+5k, so PRO5WEIGHT
        /// is at 159.
        /// </summary>
        PRO1WEIGHT,             //  139 INT32
        PRO1UNITPRICE,          //  140 Currency
        PRO1PCS,                //  141 INT32
        PRO1FIXPRICE,           //  142 Currency
        PRO1PRICE,              //  143 Currency
        PRO2WEIGHT,             //  144 INT32
        PRO2UNITPRICE,          //  145 Currency
        PRO2PCS,                //  146 INT32
        PRO2FIXPRICE,           //  147 Currency
        PRO2PRICE,              //  148 Currency
        PRO3WEIGHT,             //  149 INT32
        PRO3UNITPRICE,          //  150 Currency
        PRO3PCS,                //  151 INT32
        PRO3FIXPRICE,           //  152 Currency
        PRO3PRICE,              //  153 Currency
        PRO4WEIGHT,             //  154 INT32
        PRO4UNITPRICE,          //  155 Currency
        PRO4PCS,                //  156 INT32
        PRO4FIXPRICE,           //  157 Currency
        PRO4PRICE,              //  158 Currency
        PRO5WEIGHT,             //  159 INT32
        PRO5UNITPRICE,          //  160 Currency
        PRO5PCS,                //  161 INT32
        PRO5FIXPRICE,           //  162 Currency
        PRO5PRICE,              //  163 Currency

        CAMPGROUPNO,            //  164 INT32
        CAMPNO,                 //  165 INT32
        LINKPLUNO,              //  166 INT32
        DEPOSITFLAG,            //  167 INT32
        STAMPPRICE_NO,          //  168 INT32
        STAMPPRICE_QUANT,       //  169 INT32
        STAMPPRICE_AMOUNT,      //  170 Currency
        CUSTOMER_NO,            //  171 INT32
        PRORATE_AMOUNT,         //  172 Currency
        PRORATE_PRICE,          //  173 Currency
        TOTALPCS,               //  174 INT32
        TARE,                   //  175 INT32
        BAGNO,                  //  176 INT32
        TAREFLAG,                //  177 INT32
        PRICEGROUP,             //  178 INT32

        /// <summary>
        /// Net prices for tax numbers 0 to 9 sit at 179+n, after the earlier per-tax groups.
        /// </summary>
        TAXNO0NETPRICE,				//	179	Currency
        TAXNO1NETPRICE,				//	180	Currency
        TAXNO2NETPRICE,				//	181	Currency
        TAXNO3NETPRICE,				//	182	Currency
        TAXNO4NETPRICE,				//	183	Currency
        TAXNO5NETPRICE,				//	184	Currency
        TAXNO6NETPRICE,				//	185	Currency
        TAXNO7NETPRICE,				//	186	Currency
        TAXNO8NETPRICE,				//	187	Currency
        TAXNO9NETPRICE,				//	188	Currency
        ACCOUNT,                //	189	Decimal
        DEPOSIT,                //	190	Decimal
        /// <summary>
        /// SCALE_TRANSACTION_DATA_FIELDS_END is the count, 191. Its name differs from the enum's
        /// name, so search for this member when sizing arrays.
        /// </summary>
        SCALE_TRANSACTION_DATA_FIELDS_END
    };
}
