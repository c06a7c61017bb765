/*
 * Gives the Win32 and multimedia structures their C# layouts, so Module can pass them by pointer
 * to native calls. Each handle type is a one-int struct used only as a pointee. The message,
 * window class, chunk and wave format structs carry fields in declaration order. The empty structs
 * at the end have no fields.
 */
using System.Runtime.InteropServices;

// The Win32 types that Module names, as windows.h declares them.
struct HWND__ { public int unused; }
struct HDC__ { public int unused; }
struct HINSTANCE__ { public int unused; }
struct HICON__ { public int unused; }
struct HBRUSH__ { public int unused; }
struct HMENU__ { public int unused; }
struct HFONT__ { public int unused; }
struct HPEN__ { public int unused; }
struct HMMIO__ { public int unused; }

struct tagPOINT { public int x, y; }

unsafe struct tagMSG
{
	public HWND__*	hwnd;
	public uint	message;
	public uint	wParam;
	public int	lParam;
	public uint	time;
	public tagPOINT	pt;
}

unsafe struct tagWNDCLASSA
{
	public uint	style;
	public void*	lpfnWndProc;
	public int	cbClsExtra;
	public int	cbWndExtra;
	public HINSTANCE__*	hInstance;
	public HICON__*	hIcon;
	public HICON__*	hCursor;
	public HBRUSH__*	hbrBackground;
	public sbyte*	lpszMenuName;
	public sbyte*	lpszClassName;
}

struct _MMCKINFO { public uint ckid, cksize, fccType, dwDataOffset, dwFlags; }

/// <summary>
/// Pack = 1 makes the struct 18 bytes, with cbSize at offset 16, so ReadMMIO can fill the first 16
/// bytes, read cbSize on its own, and find any extra format bytes at m_pWfx + 1.
/// </summary>
[StructLayout(LayoutKind.Sequential, Pack = 1)]
struct tWAVEFORMATEX
{
	public ushort	wFormatTag;
	public ushort	nChannels;
	public uint	nSamplesPerSec;
	public uint	nAvgBytesPerSec;
	public ushort	nBlockAlign;
	public ushort	wBitsPerSample;
	public ushort	cbSize;
}

/// <summary>
/// Holds the format block that ReadMMIO allocates, the open mmio handle, the chunk being read and
/// the enclosing RIFF chunk; the tests show the destructor leaves m_pWfx null.
/// </summary>
unsafe struct CWaveSoundRead
{
	public tWAVEFORMATEX*	m_pWfx;
	public HMMIO__*	m_hmmio;
	public _MMCKINFO	m_ck;
	public _MMCKINFO	m_ckRIFF;
}

/// <summary>
/// Being fieldless, each of these has a sizeof of 1 and nothing readable in it.
/// </summary>
struct tagRGBQUAD { }
struct tagSIZE { }
struct tagRECT { }
struct _GUID { }
struct IUnknown { }
struct IDirectSound8 { }
struct _iobuf { }
struct timecaps_tag { }
struct _SYSTEMTIME { }
struct _MMIOINFO { }
