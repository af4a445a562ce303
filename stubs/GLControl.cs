// Stand-in for OpenTK.GLControl, which OpenTK 2.0.0 does not hold and no served package has:
// a Windows Forms control that makes a real OpenGL context on its own window under Mono's X11
// driver with OpenTK's GraphicsContext, with only the members that loopForm uses.
using System;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using OpenTK.Graphics;
using OpenTK.Platform;

namespace OpenTK
{
    public class GLControl : Control
    {
        private IntPtr display;
        private GraphicsContext context;

        public GLControl()
        {
            SetStyle(ControlStyles.Opaque | ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint, true);
        }

        /// <summary>
        /// Makes the context on the control's X window, current on this thread, with the GL entry
        /// points loaded.
        /// </summary>
        protected override void OnHandleCreated(EventArgs e)
        {
            var x11 = Type.GetType("System.Windows.Forms.XplatUIX11, System.Windows.Forms", true);
            object Field(string name) => x11.GetField(name, BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public).GetValue(null);
            display = (IntPtr)Field("DisplayHandle");
            IWindowInfo window = Utilities.CreateX11WindowInfo(display, (int)Field("ScreenNo"), Handle, (IntPtr)Field("RootWindow"), IntPtr.Zero);
            context = new GraphicsContext(GraphicsMode.Default, window);
            context.MakeCurrent(window);
            context.LoadAll();
            base.OnHandleCreated(e);
            // The size it was given before it had a context reaches the Resize handlers now.
            OnResize(EventArgs.Empty);
        }

        /// <summary>Resize handlers set GL state, so they run only once the context exists.</summary>
        protected override void OnResize(EventArgs e)
        {
            if (context != null) base.OnResize(e);
        }

        /// <summary>True while no window events wait on the display.</summary>
        public bool IsIdle => XPending(display) == 0;

        public void SwapBuffers() => context.SwapBuffers();

        [DllImport("libX11")]
        private static extern int XPending(IntPtr display);
    }
}
