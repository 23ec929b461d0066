// Written for the build: the filter type codes of the scripting filter string
// (SlpScriptingScaleDef.sFilter, "#type#start#end,..."), as DecodeFilter reads them: 1 to 5, code 5
// being the pack sequence 1515 filter in New Zealand and Australia and the PLU count workshop
// filter elsewhere.
namespace Teltavik.Slp.Scripting
{
    public enum SlpScriptingScaleDefinitionValues
    {
        Filter_UBatch = 1,
        Filter_ImportSeq = 2,
        Filter_ScanWeightSeq = 3,
        Filter_PackSeq = 4,
        Filter_PluCountWorkshop = 5,
        Filter_PackSeq1515 = 5,
    }
}
