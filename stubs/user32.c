/*
 * Stand-in for the few user32.dll functions the programs call. Pointer and key input is handed on
 * to the X server of DISPLAY through the XTest extension, so clicks and keys reach whatever window is
 * under the pointer or has the focus. Each call waits until the server has taken the input.
 * GetWindowLong and SetWindowLong only keep the value set for each window and index.
 */
#include <stdlib.h>
#include <X11/Xlib.h>
#include <X11/keysym.h>
#include <X11/extensions/XTest.h>

#define MOUSEEVENTF_MOVE 0x0001
#define MOUSEEVENTF_LEFTDOWN 0x0002
#define MOUSEEVENTF_LEFTUP 0x0004
#define MOUSEEVENTF_RIGHTDOWN 0x0008
#define MOUSEEVENTF_RIGHTUP 0x0010
#define MOUSEEVENTF_MIDDLEDOWN 0x0020
#define MOUSEEVENTF_MIDDLEUP 0x0040
#define MOUSEEVENTF_ABSOLUTE 0x8000
#define KEYEVENTF_KEYUP 0x0002

static Display *display;

static Display *open_display(void)
{
    if (!display)
        display = XOpenDisplay(NULL);
    return display;
}

static void button(unsigned int flags, unsigned int down, unsigned int up, unsigned int number)
{
    if (flags & down)
        XTestFakeButtonEvent(display, number, True, CurrentTime);
    if (flags & up)
        XTestFakeButtonEvent(display, number, False, CurrentTime);
}

void mouse_event(unsigned int flags, int dx, int dy, unsigned int data, long extra)
{
    if (!open_display())
        return;
    if (flags & MOUSEEVENTF_MOVE) {
        if (flags & MOUSEEVENTF_ABSOLUTE) {
            Screen *screen = DefaultScreenOfDisplay(display);
            XTestFakeMotionEvent(display, -1, (int)((long)(unsigned short)dx * WidthOfScreen(screen) / 65536),
                                 (int)((long)(unsigned short)dy * HeightOfScreen(screen) / 65536), CurrentTime);
        } else {
            XTestFakeRelativeMotionEvent(display, dx, dy, CurrentTime);
        }
    }
    button(flags, MOUSEEVENTF_LEFTDOWN, MOUSEEVENTF_LEFTUP, 1);
    button(flags, MOUSEEVENTF_RIGHTDOWN, MOUSEEVENTF_RIGHTUP, 3);
    button(flags, MOUSEEVENTF_MIDDLEDOWN, MOUSEEVENTF_MIDDLEUP, 2);
    XSync(display, False);
}

int SetCursorPos(int x, int y)
{
    if (!open_display())
        return 0;
    XTestFakeMotionEvent(display, -1, x, y, CurrentTime);
    XSync(display, False);
    return 1;
}

/* The Windows virtual-key code as an X keysym. */
static KeySym keysym_of(unsigned char vk)
{
    if (vk >= 'A' && vk <= 'Z')
        return XK_a + (vk - 'A');
    if (vk >= '0' && vk <= '9')
        return XK_0 + (vk - '0');
    if (vk >= 0x60 && vk <= 0x69)
        return XK_KP_0 + (vk - 0x60);
    if (vk >= 0x70 && vk <= 0x87)
        return XK_F1 + (vk - 0x70);
    switch (vk) {
    case 0x08: return XK_BackSpace;
    case 0x09: return XK_Tab;
    case 0x0D: return XK_Return;
    case 0x10: case 0xA0: return XK_Shift_L;
    case 0xA1: return XK_Shift_R;
    case 0x11: case 0xA2: return XK_Control_L;
    case 0xA3: return XK_Control_R;
    case 0x12: case 0xA4: return XK_Alt_L;
    case 0xA5: return XK_Alt_R;
    case 0x14: return XK_Caps_Lock;
    case 0x1B: return XK_Escape;
    case 0x20: return XK_space;
    case 0x21: return XK_Prior;
    case 0x22: return XK_Next;
    case 0x23: return XK_End;
    case 0x24: return XK_Home;
    case 0x25: return XK_Left;
    case 0x26: return XK_Up;
    case 0x27: return XK_Right;
    case 0x28: return XK_Down;
    case 0x2D: return XK_Insert;
    case 0x2E: return XK_Delete;
    case 0x5B: return XK_Super_L;
    case 0x6A: return XK_KP_Multiply;
    case 0x6B: return XK_KP_Add;
    case 0x6D: return XK_KP_Subtract;
    case 0x6E: return XK_KP_Decimal;
    case 0x6F: return XK_KP_Divide;
    case 0xBA: return XK_semicolon;
    case 0xBB: return XK_equal;
    case 0xBC: return XK_comma;
    case 0xBD: return XK_minus;
    case 0xBE: return XK_period;
    case 0xBF: return XK_slash;
    case 0xC0: return XK_grave;
    case 0xDB: return XK_bracketleft;
    case 0xDC: return XK_backslash;
    case 0xDD: return XK_bracketright;
    case 0xDE: return XK_apostrophe;
    }
    return NoSymbol;
}

void keybd_event(unsigned char vk, unsigned char scan, unsigned int flags, long extra)
{
    KeyCode code;
    if (!open_display())
        return;
    code = XKeysymToKeycode(display, keysym_of(vk));
    if (!code)
        return;
    XTestFakeKeyEvent(display, code, (flags & KEYEVENTF_KEYUP) ? False : True, CurrentTime);
    XSync(display, False);
}

struct window_long {
    void *window;
    int index;
    int value;
    struct window_long *next;
};

static struct window_long *window_longs;

static struct window_long *find(void *window, int index, int add)
{
    struct window_long *w;
    for (w = window_longs; w; w = w->next)
        if (w->window == window && w->index == index)
            return w;
    if (!add)
        return NULL;
    w = calloc(1, sizeof *w);
    w->window = window;
    w->index = index;
    w->next = window_longs;
    window_longs = w;
    return w;
}

int GetWindowLong(void *window, int index)
{
    struct window_long *w = find(window, index, 0);
    return w ? w->value : 0;
}

int SetWindowLong(void *window, int index, int value)
{
    struct window_long *w = find(window, index, 1);
    int previous = w->value;
    w->value = value;
    return previous;
}
