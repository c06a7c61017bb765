/*
 * Part of the static Module class: Win32 and C runtime imports, float math wrappers, game helpers,
 * the window procedure, a comma-separated parameter reader and a WAVE file reader built on the
 * multimedia I/O (mmio) API. Main starts the program by calling _WinMainCRTStartup, which calls
 * WinMain. The game helpers share state through static fields such as HP, pause, StartTime and
 * SlowCnt. The WAVE reader is a chain of calls: CWaveSoundRead_ctor, then CWaveSoundRead_Open
 * (WaveOpenFile, then CWaveSoundRead_Reset), then repeated CWaveSoundRead_Read, and finally
 * CWaveSoundRead_Close or the dtor.
 */
using System.Runtime.InteropServices;

[System.Security.SuppressUnmanagedCodeSecurity]
unsafe partial class Module
{ 
	/// <summary>
	/// Window message and virtual-key codes tested in WndFunc, the generic failure HRESULT returned
	/// by the wave helpers, and the mmio flags and seek origin passed to mmioOpenA, mmioDescend and
	/// mmioSeek.
	/// </summary>
	private const uint WM_DESTROY     = 0x0002;
	private const uint WM_KEYDOWN     = 0x0100;
	private const uint VK_TAB         = 0x09;
	private const uint VK_ESCAPE      = 0x1B;
	private const int  E_FAIL         = unchecked((int)0x80004005);
	private const uint MMIO_ALLOCBUF  = 0x00010000;
	private const uint MMIO_READ      = 0x00000000;
	private const uint MMIO_FINDCHUNK = 0x0010;
	private const int  SEEK_SET       = 0;

	[DllImport("msvcrt.dll") ]public  unsafe static extern void*  memset ( void* p0 ,int p1 ,uint  p2)                                                       ;
	[DllImport("msvcrt.dll") ]public  unsafe static extern int  rand ()                                                                                        ;
	[DllImport("msvcrt.dll") ]public  unsafe static extern uint  strlen ( sbyte* p0)                                                                           ;
	[DllImport("gdi32.dll") ]public  unsafe static extern int  TextOutA ( HDC__* p0 ,int p1 ,int p2 ,sbyte* p3 ,int p4)                                           ;
	[DllImport("winmm.dll") ]public  unsafe static extern uint  timeGetTime ()                                                                                 ;
	[DllImport("msvcrt.dll") ]public  unsafe static extern double  sin ( double p0)                                                                            ;
	[DllImport("msvcrt.dll") ]public  unsafe static extern double  cos ( double p0)                                                                            ;
	[DllImport("kernel32.dll") ]public  unsafe static extern int  MultiByteToWideChar ( uint p0 ,uint p1 ,sbyte* p2 ,int p3 ,ushort* p4 ,int p5)  ;
	[DllImport("gdi32.dll") ]public  unsafe static extern int  DeleteObject ( void* p0)                                                                        ;
	[DllImport("gdi32.dll") ]public  unsafe static extern int  DeleteDC ( HDC__* p0)                                                                           ;
	[DllImport("gdi32.dll") ]public  unsafe static extern int  BitBlt ( HDC__* p0 ,int p1 ,int p2 ,int p3 ,int p4 ,HDC__* p5 ,int p6 ,int p7 ,uint  p8)  ;
	[DllImport("gdi32.dll") ]public  unsafe static extern uint  GetDIBColorTable ( HDC__* p0 ,uint p1 ,uint p2 ,tagRGBQUAD* p3)                               ;
	[DllImport("gdi32.dll") ]public  unsafe static extern void*  SelectObject ( HDC__* p0 ,void* p1)                                                           ;
	[DllImport("gdi32.dll") ]public  unsafe static extern HDC__*  CreateCompatibleDC ( HDC__* p0)                                                              ;
	[DllImport("gdi32.dll") ]public  unsafe static extern int  GetObjectA ( void* p0 ,int p1 ,void* p2)                                                        ;
	[DllImport("kernel32.dll") ]public  unsafe static extern HINSTANCE__*  GetModuleHandleA ( sbyte* p0)                                                       ;
	[DllImport("user32.dll") ]public  unsafe static extern void*  LoadImageA ( HINSTANCE__* p0 ,sbyte* p1 ,uint  p2 ,int p3 ,int p4 ,uint p5)                  ;
	[DllImport("msvcrt.dll") ]public  unsafe static extern double  atan2 ( double p0 ,double p1)                                                               ;
	[DllImport("user32.dll") ]public  unsafe static extern short  GetAsyncKeyState ( int p0)                                                                   ;
	[DllImport("user32.dll") ]public  unsafe static extern int  GetCursorPos ( tagPOINT* p0)                                                                   ;
	[DllImport("msvcrt.dll") ]public  unsafe static extern int  labs ( int p0)                                                                                 ;
	[DllImport("msvcrt.dll") ]public  unsafe static extern double  sqrt ( double p0)                                                                           ;
	[DllImport("user32.dll") ]public  unsafe static extern int  DefWindowProcA ( HWND__* p0 ,uint p1 ,uint p2 ,int p3)                                        ;
	[DllImport("user32.dll") ]public  unsafe static extern void  PostQuitMessage ( int p0)                                                                     ;
	[DllImport("user32.dll") ]public  unsafe static extern int  SetCursorPos ( int p0 ,int p1)                                                                 ;
	[DllImport("kernel32.dll") ]public  unsafe static extern void  GetLocalTime ( _SYSTEMTIME* p0)                                                             ;
	[DllImport("msvcrt.dll") ]public  unsafe static extern int  fclose ( _iobuf* p0)                                                                           ;
	[DllImport("msvcrt.dll") ]public  unsafe static extern uint  fread ( void* p0 ,uint p1 ,uint p2 ,_iobuf* p3)                                              ;
	[DllImport("msvcrt.dll") ]public  unsafe static extern _iobuf*  fopen ( sbyte* p0 ,sbyte* p1)                                                              ;
	[DllImport("winmm.dll") ]public  unsafe static extern uint  timeEndPeriod ( uint p0)                                                                       ;
	[DllImport("ole32.dll") ]public  unsafe static extern void  CoUninitialize ()                                                                              ;
	[DllImport("user32.dll") ]public  unsafe static extern int  DispatchMessageA ( tagMSG* p0)                                                                 ;
	[DllImport("user32.dll") ]public  unsafe static extern int  TranslateMessage ( tagMSG* p0)                                                                 ;
	[DllImport("user32.dll") ]public  unsafe static extern int  GetMessageA ( tagMSG* p0 ,HWND__* p1 ,uint p2 ,uint p3)                                       ;
	[DllImport("user32.dll") ]public  unsafe static extern int  PeekMessageA ( tagMSG* p0 ,HWND__* p1 ,uint p2 ,uint p3 ,uint p4)                             ;
	[DllImport("msvcrt.dll") ]public  unsafe static extern void  srand ( uint p0)                                                                              ;
	[DllImport("winmm.dll") ]public  unsafe static extern uint  timeBeginPeriod ( uint p0)                                                                     ;
	[DllImport("winmm.dll") ]public  unsafe static extern uint  timeGetDevCaps ( timecaps_tag* p0 ,uint p1)                                                    ;
	[DllImport("imm32.dll") ]public  unsafe static extern int  WINNLSEnableIME ( HWND__* p0 ,int p1)                                                           ;
	[DllImport("ole32.dll") ]public  unsafe static extern int  CoCreateInstance ( _GUID* p0 ,IUnknown* p1 ,uint p2 ,_GUID* p3 ,void** p4)                      ;
	[DllImport("ole32.dll") ]public  unsafe static extern int  CoInitialize ( void* p0)                                                                        ;
	[DllImport("dsound.dll") ]public  unsafe static extern int  DirectSoundCreate8 ( _GUID* p0 ,IDirectSound8** p1 ,IUnknown* p2)                              ;
	[DllImport("ddraw.dll") ]public  unsafe static extern int  DirectDrawCreateEx ( _GUID* p0 ,void** p1 ,_GUID* p2 ,IUnknown* p3)                             ;
	[DllImport("user32.dll") ]public  unsafe static extern int  ShowCursor ( int p0)                                                                           ;
	[DllImport("user32.dll") ]public  unsafe static extern HWND__*  SetFocus ( HWND__* p0)                                                                     ;
	[DllImport("user32.dll") ]public  unsafe static extern int  UpdateWindow ( HWND__* p0)                                                                     ;
	[DllImport("user32.dll") ]public  unsafe static extern int  ShowWindow ( HWND__* p0 ,int p1)                                                               ;
	[DllImport("user32.dll") ]public  unsafe static extern HWND__*  CreateWindowExA ( uint p0 ,sbyte* p1 ,sbyte* p2
														 	,uint p3 ,int p4 ,int p5 ,int p6 ,int p7 ,HWND__* p8
													    	,HMENU__* p9 ,HINSTANCE__* p10 ,void* p11)                                          ;
	[DllImport("user32.dll") ]public  unsafe static extern ushort  RegisterClassA ( tagWNDCLASSA* p0)                                                          ;
	[DllImport("gdi32.dll") ]public  unsafe static extern void*  GetStockObject ( int p0)                                                                      ;
	[DllImport("user32.dll") ]public  unsafe static extern HICON__*  LoadCursorA ( HINSTANCE__* p0 ,sbyte* p1)                                                 ;
	[DllImport("user32.dll") ]public  unsafe static extern HICON__*  LoadIconA ( HINSTANCE__* p0 ,sbyte* p1)                                                   ;
	[DllImport("gdi32.dll") ]public  unsafe static extern HBRUSH__*  CreateSolidBrush ( uint p0)                                                               ;
	[DllImport("gdi32.dll") ]public  unsafe static extern HFONT__*  CreateFontA ( int p0 ,int p1 ,int p2 ,int p3 ,int p4 ,uint p5 ,uint p6 ,uint p7
																   				   ,uint p8 ,uint p9 ,uint p10 ,uint p11 ,uint p12 ,sbyte* p13)   ;
	[DllImport("gdi32.dll") ]public  unsafe static extern int  GetTextExtentPoint32A ( HDC__* p0 ,sbyte* p1 ,int p2 ,tagSIZE* p3)                            ;
	[DllImport("user32.dll") ]public  unsafe static extern int  DrawTextA ( HDC__* p0 ,sbyte* p1 ,int p2 ,tagRECT* p3 ,uint p4)                                ;
	[DllImport("gdi32.dll") ]public  unsafe static extern int  RoundRect ( HDC__* p0 ,int p1 ,int p2 ,int p3 ,int p4 ,int p5 ,int p6)                          ;
	[DllImport("gdi32.dll") ]public  unsafe static extern int  Rectangle ( HDC__* p0 ,int p1 ,int p2 ,int p3 ,int p4)                                          ;
	[DllImport("gdi32.dll") ]public  unsafe static extern int  Pie ( HDC__* p0 ,int p1 ,int p2 ,int p3 ,int p4 ,int p5 ,int p6 ,int p7 ,int p8)                ;
	[DllImport("gdi32.dll") ]public  unsafe static extern int  Ellipse ( HDC__* p0 ,int p1 ,int p2 ,int p3 ,int p4)                                            ;
	[DllImport("gdi32.dll") ]public  unsafe static extern uint  SetTextColor ( HDC__* p0 ,uint p1)                                                              ;
	[DllImport("gdi32.dll") ]public  unsafe static extern int  SetBkMode ( HDC__* p0 ,int p1)                                                                  ;
	[DllImport("gdi32.dll") ]public  unsafe static extern int  LineTo ( HDC__* p0 ,int p1 ,int p2)                                                             ;
	[DllImport("gdi32.dll") ]public  unsafe static extern int  MoveToEx ( HDC__* p0 ,int p1 ,int p2 ,tagPOINT* p3)                                             ;
	[DllImport("msvcrt.dll") ]public  unsafe static extern uint  fwrite ( void* p0 ,uint p1 ,uint p2 ,_iobuf* p3)                                             ;
	[DllImport("kernel32.dll") ]public  unsafe static extern int  SetFileAttributesA ( sbyte* p0 ,uint p1)                                                     ;
	[DllImport("kernel32.dll") ]public  unsafe static extern uint  GetFileAttributesA ( sbyte* p0)                                                              ;
	[DllImport("msvcrt.dll") ]public  unsafe static extern void*  memmove ( void* p0 ,void* p1 ,uint p2)                                                        ;
	[DllImport("gdi32.dll") ]public  unsafe static extern HPEN__*  CreatePen ( int p0 ,int p1 ,uint p2)                                                         ;
	[DllImport("msvcrt.dll") ]public  unsafe static extern sbyte*  strcpy ( sbyte* p0 ,sbyte* p1)                                                              ;
	[DllImport("msvcrt.dll") ]public  unsafe static extern int  atoi ( sbyte* p0)                                                                               ;
	[DllImport("winmm.dll") ]public  unsafe static extern uint  mmioAscend ( HMMIO__* p0 ,_MMCKINFO* p1 ,uint p2)                                                ;
	[DllImport("msvcrt.dll") ]public  unsafe static extern void  delete( void* p0 )                                                                             ;
	[DllImport("msvcrt.dll") ]public  unsafe static extern void*  memcpy ( void* p0 ,void* p1 ,uint p2)                                                        ;
	[DllImport("msvcrt.dll") ]public  unsafe static extern void*  @new ( uint p0)                                                                               ;
	[DllImport("winmm.dll") ]public  unsafe static extern int  mmioRead ( HMMIO__* p0 ,sbyte* p1 ,int p2)                                                      ;
	[DllImport("winmm.dll") ]public  unsafe static extern uint  mmioDescend ( HMMIO__* p0 ,_MMCKINFO* p1 ,_MMCKINFO* p2 ,uint p3)                              ;
	[DllImport("winmm.dll") ]public  unsafe static extern uint  mmioClose ( HMMIO__* p0 ,uint p1)                                                              ;
	[DllImport("winmm.dll") ]public  unsafe static extern HMMIO__*  mmioOpenA ( sbyte* p0 ,_MMIOINFO* p1 ,uint p2)                                              ;
	[DllImport("winmm.dll") ]public  unsafe static extern int  mmioSeek ( HMMIO__* p0 ,int p1 ,int p2)                                                         ;
	[DllImport("winmm.dll") ]public  unsafe static extern uint  mmioSetInfo ( HMMIO__* p0 ,_MMIOINFO* p1 ,uint p2)                                            ;
	[DllImport("winmm.dll") ]public  unsafe static extern uint  mmioAdvance ( HMMIO__* p0 ,_MMIOINFO* p1 ,uint p2)                                            ;
	[DllImport("winmm.dll") ]public  unsafe static extern uint  mmioGetInfo ( HMMIO__* p0 ,_MMIOINFO* p1 ,uint p2)                                            ;
	/// <summary>
	/// Passes null for the first three WinMain arguments and 1 for the last, then casts the int
	/// result to uint.
	/// </summary>
	public static uint  _WinMainCRTStartup ()
	{
		return (uint)WinMain( null, null, null, 1 );
	}

	/// <summary>
	/// The explicit double casts make this call the imported double atan2 and not the float atan2
	/// overload below, which calls back into atan2f and would recurse.
	/// </summary>
	public static float atan2f ( float  _Y , float  _X)
	{
		return (float)atan2((double)_Y, (double)_X);
	}

	/// <summary>
	/// The double cast selects the imported sqrt, so the float sqrt overload that forwards here
	/// cannot loop.
	/// </summary>
	public static float sqrtf ( float  _X)
	{
		return (float)sqrt((double)_X);
	}

	/// <summary>
	/// Forwards to the C runtime labs. With 32-bit int the results are the same.
	/// </summary>
	public static int  abs ( int  _X)
	{
		return labs( _X );
	}

	/// <summary>
	/// Float overload, so float arguments stay in float. It goes through atan2f to the double
	/// import.
	/// </summary>
	public static float  atan2 ( float  _Y , float  _X)
	{
		return atan2f( _Y ,  _X );
	}

	/// <summary>
	/// Float overload that goes through sqrtf to the imported double sqrt.
	/// </summary>
	public static float  sqrt (float  _X)
	{
		return sqrtf( _X );
	}

	/// <summary>
	/// Returns 1 when two axis-aligned rectangles, each given as position plus width and height,
	/// overlap. The comparisons are strict, so rectangles that only touch do not count: (0,0,10,10)
	/// against (10,0,5,5) fails 10&lt;10 and returns 0.
	/// </summary>
	public static int 	Hit(int x, int y, int w, int h, int x2, int y2, int w2, int h2){
		return(x<x2+w2 &&	x2<x+w &&	y<y2+h2	&& y2<y+h ) ? 1: 0;
	}

	/// <summary>
	/// Counts calls and, once at least 1000 ms of timeGetTime have passed since the last rollover,
	/// stores that count, resets the counter and restarts the window. It returns the count from the
	/// last finished window, which is calls per second when called once per frame. Unsigned
	/// subtraction keeps the difference right across a timeGetTime wraparound.
	/// </summary>
	public static int 	SlowCheck(){
		SlowCnt++;
		gx = timeGetTime();
		if( gx -gr >= 1000 ){
			gr = gx;
			hc = SlowCnt;
			SlowCnt = 0;
		}
		return hc;
	}

	/// <summary>
	/// Moves *y down in steps of 14 as long as bit 0 of the first Check result is 0. If y+32 would
	/// pass 358, y is set to 326 so that y+32 is exactly 358, and the search stops. Example: y=320
	/// steps to 334, 334+32=366&gt;358, so y becomes 326. The second Check, with a narrower range,
	/// gives the return value and is also stored in Res.
	/// </summary>
	public static int     GCheck( int *x, int *y ){
		while( (Check(*x, *y+1, -10, 0,10, 31)&1) == 0 ){
			*y += 14;
			if( (*y)+32 >358 ){
				*y = 326;
				break;
			}
		}
		return ( Res = Check(*x, *y,  -6, 0, 6, 31) );
	}

	/// <summary>
	/// Subtracts Dam from HP at once. Hits taken while HeavyTime is nonzero add to the same HDamage
	/// total. A hit when HeavyTime is 0 starts a new 5-tick window and clears the total first.
	/// </summary>
	public static void	HPDamage(int Dam){
		HP -= Dam;
		if( HeavyTime == 0 ){
			HeavyTime = 5;
			HDamage = 0;
		}
		 HDamage+=Dam;
		// Example: HP 60 takes 8 and then 8 within one window, so HP is 44 and HDamage is 16. Both
		// conditions hold and HeavyViewTime is set to 60.
		if( HDamage>= 15 && HP <50 ){
			HeavyViewTime = 60;
		}

	}

	/********************** < WndFunc 関数 > ******************************/
	/*    ウインドウ・プロシージャ					         */
	/********************************************************************/
	public static int WndFunc( HWND__* hwnd, uint msg, uint wParam, int lParam )
	{
	  switch( msg ){
	    case WM_DESTROY:    // 破棄.
		PostQuitMessage( 0 ) ;
	    return 0 ;

		case WM_KEYDOWN:
	    switch( wParam ){
		case VK_TAB : // TABキー => 一時停止の切り替え.
			// 1-pause switches between 0 and 1 as long as pause only ever holds those two values.
			pause = (sbyte)(1-pause);
			if( pause==1 ){	gv = timeGetTime(); }
			else		{	StartTime+=timeGetTime()-gv;}
	        break ;
		case VK_ESCAPE : // ESCキー => 「終わる」メッセージ.
			PostQuitMessage( 0 ) ;
	        return 0 ;
	   }
	   // Keys other than Tab and Escape are not passed to DefWindowProcA.
	   return 0 ;
	 }
	 return DefWindowProcA( hwnd, msg, wParam, lParam);
	}

	/// <summary>
	/// Copies characters from Scr, starting at index *Now, into Param up to the next ',' and adds a
	/// terminating 0. *Now is left on the comma, so the caller must step past it before the next
	/// call. Example: Scr "12,34," with *Now=0 gives Param "12" and *Now=2. A comma must follow,
	/// and Param must be large enough for the field and its terminator.
	/// </summary>
	public static void	GetParam(sbyte *Scr, int *Now, sbyte *Param ){
		int s;
		for( s=0;Scr[*Now] != ',';(*Now)++,s++ )
			Param[s] = Scr[*Now];
		Param[s] = 0;
	}

	/// <summary>
	/// Opens the file for buffered reading, then hands the handle to ReadMMIO together with
	/// pckInRIFF and ppwfxInfo. A negative result closes the handle and is returned. *phmmioIn is
	/// written only on success, so on failure the caller's handle is left unchanged.
	/// </summary>
	public static int WaveOpenFile(sbyte* strFileName, HMMIO__** phmmioIn, tWAVEFORMATEX** ppwfxInfo ,_MMCKINFO* pckInRIFF )
	{
	    HMMIO__*       hmmioIn ;

	    if( ( hmmioIn = mmioOpenA(strFileName, null, MMIO_ALLOCBUF | MMIO_READ) ) == null )
	    {
	        return E_FAIL ;
	    }

	    int hr;
	    if( ( hr = ReadMMIO(hmmioIn, pckInRIFF, ppwfxInfo) ) < 0 )
	    {
	        mmioClose( hmmioIn, 0 ) ;
	        return hr;
	    }

	    *phmmioIn = hmmioIn;

	    return 0 ;
	}

	/// <summary>
	/// Positions the handle at the start of the sample data. The seek goes to the RIFF chunk's data
	/// offset plus 4, past the form-type field, and then mmioDescend searches the chunks under
	/// pckInRIFF for "data". On success pckIn describes the data chunk. Calling this again rewinds
	/// reading to the first sample.
	/// </summary>
	public static int WaveStartDataRead(HMMIO__** phmmioIn, _MMCKINFO* pckIn, _MMCKINFO* pckInRIFF){
		if( -1 == mmioSeek( *phmmioIn, (int)pckInRIFF->dwDataOffset+4, SEEK_SET) ){
	        return E_FAIL  ;
		}

	    // Builds the "data" FOURCC little-endian, with 'd' in the low byte, in the same layout
	    // mmio uses for chunk IDs.
	    pckIn->ckid = (uint)('d' | ('a' << 8) | ('t' << 16) | ('a' << 24)) ;
		if(0!=mmioDescend(*phmmioIn, pckIn, pckInRIFF, MMIO_FINDCHUNK)){
	        return E_FAIL ;
		}
		return 0;
	}

	/// <summary>
	/// Clearing m_pWfx lets Open and the dtor test it for null before calling delete.
	/// </summary>
	public static CWaveSoundRead* CWaveSoundRead_ctor(CWaveSoundRead* This){
		This->m_pWfx=null;
		return This;
	}

	/// <summary>
	/// Closes the mmio handle first, then frees the format block and clears the pointer so a later
	/// Open does not free it twice.
	/// </summary>
	public static void	CWaveSoundRead_dtor(CWaveSoundRead* This){
		CWaveSoundRead_Close(This);
		if(This->m_pWfx != null){
			delete(This->m_pWfx);
			This->m_pWfx=null;
		}
	}

	/// <summary>
	/// Frees any format block from an earlier Open, because WaveOpenFile fills m_pWfx again. After
	/// a successful open, Reset positions the handle at the data chunk, so Read can be called right
	/// away. Any error HRESULT is returned unchanged.
	/// </summary>
	public static int CWaveSoundRead_Open(CWaveSoundRead* This, sbyte* strFilename)
	{
		if(This->m_pWfx != null){
			delete(This->m_pWfx);
			This->m_pWfx=null;
		}
		int hr;

	    if( ( hr = WaveOpenFile( strFilename, &This->m_hmmio ,&This->m_pWfx ,&This->m_ckRIFF) ) < 0 ){
			return hr ;
		}

	    return CWaveSoundRead_Reset(This);
	}

	/// <summary>
	/// Rewinds to the start of the data chunk using the RIFF chunk information saved by Open.
	/// </summary>
	public static int CWaveSoundRead_Reset(CWaveSoundRead* This)
	{
	    return WaveStartDataRead( &This->m_hmmio, &This->m_ck, &This->m_ckRIFF );
	}

	/// <summary>
	/// Passes m_ck, the data chunk found by Reset, to WaveReadFile together with the handle. That
	/// chunk information is what lets successive reads move through the data chunk.
	/// </summary>
	public static int CWaveSoundRead_Read(CWaveSoundRead* This, uint nSizeToRead, byte* pbData, uint* pnSizeRead )
	{
		return WaveReadFile( This->m_hmmio, nSizeToRead ,pbData, &This->m_ck ,pnSizeRead );
	}

	/// <summary>
	/// Always returns 0, whatever mmioClose reports.
	/// </summary>
	public static int CWaveSoundRead_Close(CWaveSoundRead* This)
	{
		mmioClose( This->m_hmmio, 0 ) ;
		return 0;
	}

    /// <summary>
    /// Ignores args. The program's exit status does not come from WinMain's result, because that
    /// value is discarded here.
    /// </summary>
    public static void Main(string[] args)
    {
        _WinMainCRTStartup();
    }


}
