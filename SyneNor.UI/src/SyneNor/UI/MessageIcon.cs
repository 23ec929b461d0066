/*
 * Icon kinds for messages, from None to Error, with values zero to four.
 */
namespace SyneNor.UI;

public enum MessageIcon
{
	None,
	Success,
	Information,
	Warning,
	Error
}
