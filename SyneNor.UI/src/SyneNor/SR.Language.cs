/*
 * Language codes: MES_EN is 0, MES_JP is 1, and GC_CN jumps to 1000.
 */
namespace SyneNor;

public enum SRLanguage
{
	MES_EN,
	MES_JP,
	GC_CN = 1000
}
