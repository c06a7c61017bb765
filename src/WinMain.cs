/*
 * Registers a window class whose procedure is WndFunc, opens a 640 x 480 window at the screen's
 * corner and pumps messages until GetMessageA returns 0. It then returns the quit message's wParam
 * as the exit code. The fields below hold state that WndFunc and the tests read and set directly.
 */
using System.Runtime.InteropServices;

unsafe partial class Module
{
	public static int	SlowCnt, hc;
	public static uint	gx, gr;
	public static sbyte	pause;
	public static uint	gv, StartTime;
	public static int	HP, HeavyTime, HDamage, HeavyViewTime, Res;

	public delegate int WNDPROC( HWND__* hwnd, uint msg, uint wParam, int lParam );
	/// <summary>
	/// A static field keeps the delegate reachable, which the native pointer from
	/// GetFunctionPointerForDelegate needs for as long as the window can receive messages.
	/// </summary>
	static WNDPROC	WndProc = WndFunc;

	public static int WinMain( HINSTANCE__* hInstance, HINSTANCE__* hPrevInstance, sbyte* lpCmdLine, int nCmdShow )
	{
		tagWNDCLASSA	wc = default(tagWNDCLASSA);
		tagMSG		msg = default(tagMSG);
		HWND__*		hwnd;
		sbyte*		szClassName = (sbyte*)Marshal.StringToHGlobalAnsi("Module");

		wc.lpfnWndProc   = (void*)Marshal.GetFunctionPointerForDelegate(WndProc);
		wc.hInstance     = hInstance;
		wc.lpszClassName = szClassName;
		if( RegisterClassA(&wc) == 0 ){
			return 0;
		}

		// The same ANSI string serves as class name and window title.
		hwnd = CreateWindowExA(0, szClassName, szClassName, 0, 0, 0, 640, 480, null, null, hInstance, null);
		ShowWindow(hwnd, nCmdShow);
		UpdateWindow(hwnd);

		while( GetMessageA(&msg, null, 0, 0) != 0 ){
			TranslateMessage(&msg);
			DispatchMessageA(&msg);
		}
		return (int)msg.wParam;
	}
}
