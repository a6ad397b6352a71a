/*
 * Stand-in for the touchpad's driver program, which feeds Glass's Touchpad window (titled
 * "Touchpadqz42"): it finds the window by its title and sends its client window X events, which
 * Mono raises with their x and y as given.
 *   touchpad move X Y   the finger at pad point X Y (0 to 1000): MouseMove
 *   touchpad press N    pad button N goes down: MouseDown with x 0 (no button down), then with x N
 *   touchpad release    no pad button down and the finger lifted: MouseDown with x 0, then MouseUp
 */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <X11/Xlib.h>

static Window find(Display *display, Window window, const char *title)
{
    Window root, parent, *children, found = None;
    unsigned int count, i;
    char *name = NULL;
    if (XFetchName(display, window, &name) && name) {
        int match = strcmp(name, title) == 0;
        XFree(name);
        if (match)
            return window;
    }
    if (!XQueryTree(display, window, &root, &parent, &children, &count))
        return None;
    for (i = 0; i < count && found == None; i++)
        found = find(display, children[i], title);
    if (children)
        XFree(children);
    return found;
}

static void send(Display *display, Window client, int type, int x, int y)
{
    XEvent event;
    Window child;
    memset(&event, 0, sizeof event);
    event.type = type;
    if (type == MotionNotify) {
        event.xmotion.window = client;
        event.xmotion.root = DefaultRootWindow(display);
        event.xmotion.x = x;
        event.xmotion.y = y;
        XTranslateCoordinates(display, client, event.xmotion.root, x, y, &event.xmotion.x_root, &event.xmotion.y_root, &child);
        event.xmotion.same_screen = True;
        XSendEvent(display, client, False, PointerMotionMask, &event);
    } else {
        event.xbutton.window = client;
        event.xbutton.root = DefaultRootWindow(display);
        event.xbutton.x = x;
        event.xbutton.y = y;
        XTranslateCoordinates(display, client, event.xbutton.root, x, y, &event.xbutton.x_root, &event.xbutton.y_root, &child);
        event.xbutton.button = Button1;
        event.xbutton.state = type == ButtonRelease ? Button1Mask : 0;
        event.xbutton.same_screen = True;
        XSendEvent(display, client, False, type == ButtonPress ? ButtonPressMask : ButtonReleaseMask, &event);
    }
}

int main(int argc, char **argv)
{
    Display *display = XOpenDisplay(NULL);
    Window window, root, parent, *children = NULL;
    unsigned int count = 0;
    if (!display) {
        fprintf(stderr, "touchpad: cannot open the display\n");
        return 1;
    }
    window = find(display, DefaultRootWindow(display), "Touchpadqz42");
    if (window == None || !XQueryTree(display, window, &root, &parent, &children, &count) || count == 0) {
        fprintf(stderr, "touchpad: no Touchpad window\n");
        return 1;
    }
    if (argc == 4 && strcmp(argv[1], "move") == 0) {
        send(display, children[0], MotionNotify, atoi(argv[2]), atoi(argv[3]));
    } else if (argc == 3 && strcmp(argv[1], "press") == 0) {
        send(display, children[0], ButtonPress, 0, 0);
        send(display, children[0], ButtonPress, atoi(argv[2]), 0);
    } else if (argc == 2 && strcmp(argv[1], "release") == 0) {
        send(display, children[0], ButtonPress, 0, 0);
        send(display, children[0], ButtonRelease, 0, 0);
    } else {
        fprintf(stderr, "usage: touchpad move X Y | press N | release\n");
        return 2;
    }
    XFree(children);
    XSync(display, False);
    XCloseDisplay(display);
    return 0;
}
