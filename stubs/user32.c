/* Stand-in for the Windows desktop's user32.dll: one window, whose keys are the bytes typed on
   standard input (virtual-key codes, letters as capitals); the end of input closes the window.
   Only the calls that Module makes. */
#include <stdio.h>
#include <ctype.h>

#define WM_DESTROY 0x0002
#define WM_QUIT    0x0012
#define WM_KEYDOWN 0x0100

typedef int (*WNDPROC)(void *hwnd, unsigned msg, unsigned wParam, int lParam);

typedef struct {
	unsigned style;
	WNDPROC lpfnWndProc;
	int cbClsExtra, cbWndExtra;
	void *hInstance, *hIcon, *hCursor, *hbrBackground;
	const char *lpszMenuName, *lpszClassName;
} WNDCLASSA;

typedef struct {
	void *hwnd;
	unsigned message, wParam;
	int lParam;
	unsigned time;
	int x, y;
} MSG;

static WNDPROC proc;
static int window, quit, exitcode;

unsigned short RegisterClassA(const WNDCLASSA *wc) { proc = wc->lpfnWndProc; return 1; }

void *CreateWindowExA(unsigned exStyle, const char *className, const char *title, unsigned style,
	int x, int y, int w, int h, void *parent, void *menu, void *instance, void *param) { return &window; }

int ShowWindow(void *hwnd, int show) { return 0; }
int UpdateWindow(void *hwnd) { return 1; }
int TranslateMessage(const MSG *msg) { return 0; }
int DefWindowProcA(void *hwnd, unsigned msg, unsigned wParam, int lParam) { return 0; }
void PostQuitMessage(int code) { quit = 1; exitcode = code; }
int DispatchMessageA(const MSG *msg) { return proc(msg->hwnd, msg->message, msg->wParam, msg->lParam); }

int GetMessageA(MSG *msg, void *hwnd, unsigned min, unsigned max)
{
	int c;
	if (quit) {
		msg->hwnd = NULL; msg->message = WM_QUIT; msg->wParam = exitcode; msg->lParam = 0;
		return 0;
	}
	c = getchar();
	msg->hwnd = &window;
	msg->message = c == EOF ? WM_DESTROY : WM_KEYDOWN;
	msg->wParam = c == EOF ? 0 : toupper(c);
	msg->lParam = 0;
	return 1;
}
