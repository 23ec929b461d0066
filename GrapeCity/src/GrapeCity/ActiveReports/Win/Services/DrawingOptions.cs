/*
 * Bit flags where each member is a distinct power of two, so they combine: PRF_CLIENT |
 * PRF_CHILDREN is 4 + 16 = 20.
 */
using System;
namespace GrapeCity.ActiveReports.Win.Services {
	[Flags]
	internal enum DrawingOptions {
		PRF_CHECKVISIBLE = 1,
		PRF_NONCLIENT = 2,
		PRF_CLIENT = 4,
		PRF_ERASEBKGND = 8,
		PRF_CHILDREN = 16,
		PRF_OWNED = 32
	}
}
