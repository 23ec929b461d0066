/*
 * Pairs a tooltip's text with its style. Both are set once in the constructor, and the private
 * setters keep code outside the class from replacing them.
 */
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.Chart;
namespace GrapeCity.DataVisualization.Chart
{
public class _TextTooltipContent:ITextTooltipContent,ITooltipContent
{
IStyle _style;
string _text;
public IStyle style{get
{return _style;}
private set
{_style = value;}
}
public string text{get
{return _text;}
private set
{_text = value;}
}
public _TextTooltipContent(string text,IStyle style)
{this.text = text;
this.style = style;}

}

}
