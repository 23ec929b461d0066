using System.Linq;
using System.Collections.Generic;
using GrapeCity.Enterprise.Data.Expressions;
namespace GrapeCity.ActiveReports.Design.Win.Internal{internal static class ExpressionPatternPreparer{private static ExpressionInfo
ConvertExpressionToPattern(string expression,IEnumerable<ParameterItem>parameters,string sourcePattern,string
targetPattern){if(ExpressionInfo.FromString(expression??string.Empty).IsNullOrEmpty()){return(ExpressionInfo)string
.Empty;}if(parameters==null||!parameters.Any()){return(ExpressionInfo)expression;}foreach(var parameter in parameters
){var sourceText=string.Format(sourcePattern,parameter.Name);if(expression.Contains(sourceText)){var targetText=
string.Format(targetPattern,parameter.Name);expression=expression.Replace(sourceText,targetText);}}return
ExpressionInfo.FromString(expression);}internal static ExpressionInfo PrepareExpression(
string expression,IEnumerable<ParameterItem>parameters){if(expression==null||(parameters==null||!parameters
.Any())){return(ExpressionInfo)expression;}var sourcePattern=ParameterSubstitutor.UIRepresentationParameterPattern;var targetPattern=
"Parameters!{0}.Value";return ConvertExpressionToPattern(expression,parameters,sourcePattern,targetPattern);}}
}
