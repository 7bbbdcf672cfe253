// Stand-in for the Internet Explorer automation interop assembly (Interop.SHDocVw, generated from
// the shdocvw.dll type library on Windows). It holds only what the program's code uses of it:
// the InternetExplorer type that SkinnedControls' SkinnedControls.ExplorerSession keeps a shared instance of.
// The declaration is Windows' (the COM interface of the InternetExplorer application object); no
// instance is made here: Mono has no COM and there is no Internet Explorer to start.
using System.Runtime.InteropServices;

namespace SHDocVw
{
	[ComImport]
	[Guid("D30C1661-CDAF-11D0-8A3E-00C04FC9E26E")]
	public interface InternetExplorer
	{
	}
}
