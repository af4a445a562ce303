/*
 * Tests the OpenGL house viewer under Xvfb by running its form for real. It checks pixels on
 * screen, camera moves from keys and the right button, and the viewport and projection after a
 * resize. Without a window, it checks the text box indexer, Camera's angle and length rules, and
 * T2N3V3 equality. Run owns the form's lifetime and a driver thread; On carries every read and GL
 * call to the form's thread. Pixel checks project a world point with the view and projection the
 * form is expected to use.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using OpenTK;
using OpenTK.Graphics.OpenGL;
using Xunit;
using static sample.Shape;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace sample.Tests
{
    /// <summary>
    /// Runs loopForm as Program does, with Application.Run under Xvfb, while a second thread
    /// drives it: xdotool types and clicks into its window, and checks run on the form's thread
    /// through Invoke, which breaks into the idle loop that redraws the house.
    /// </summary>
    public class ViewerTests
    {
        static void Run(Action<loopForm> drive)
        {
            // Application.Run blocks the test thread, so the driving happens on a thread started
            // once the form is shown, when its control has a screen position.
            var form = new loopForm();
            Exception failure = null;
            form.Shown += (sender, e) =>
            {
                var inside = form.glControl.PointToScreen(new System.Drawing.Point(10, 10));
                new Thread(() =>
                {
                    try
                    {
                        Xdo($"mousemove {inside.X} {inside.Y}");
                        drive(form);
                    }
                    catch (Exception x) { failure = x; }
                    finally { On(form, () => { form.Close(); return 0; }); }
                }).Start();
            };
            Application.Run(form);
            // A failure on the driver thread is kept and rethrown here, after the finally has
            // closed the form and Application.Run has returned.
            if (failure != null) throw new Exception("the drive failed", failure);
        }

        /// <summary>
        /// The idle loop redraws until a window event waits, so the pointer moves over the window
        /// until the call has been taken.
        /// </summary>
        static T On<T>(loopForm form, Func<T> f)
        {
            // The pointer moves one pixel right and back every 50 ms until the call completes;
            // EndInvoke then returns f's value or rethrows its exception.
            var call = form.BeginInvoke(f);
            while (!call.AsyncWaitHandle.WaitOne(50)) Xdo("mousemove_relative -- 1 0 mousemove_relative -- -1 0");
            return (T)form.EndInvoke(call);
        }

        static void Xdo(string args)
        {
            using (var p = Process.Start(new ProcessStartInfo("xdotool", args) { UseShellExecute = false })) p.WaitForExit();
        }

        /// <summary>Where the X server has put a control's window on the screen.</summary>
        static System.Drawing.Point Origin(Control control)
        {
            // Under the X11 driver a control's Handle is its X window id, which getwindowgeometry
            // takes; its output holds a line "Position: x,y".
            var info = new ProcessStartInfo("xdotool", "getwindowgeometry " + control.Handle) { UseShellExecute = false, RedirectStandardOutput = true };
            using (var p = Process.Start(info))
            {
                var at = System.Text.RegularExpressions.Regex.Match(p.StandardOutput.ReadToEnd(), @"Position: (\d+),(\d+)");
                return new System.Drawing.Point(int.Parse(at.Groups[1].Value), int.Parse(at.Groups[2].Value));
            }
        }

        /// <summary>The colour that the window shows at a point of the world.</summary>
        static System.Drawing.Color Pixel(loopForm form, Vector3 point)
        {
            return On(form, () =>
            {
                int w = form.glControl.ClientSize.Width, h = form.glControl.ClientSize.Height;
                // The view looks from the camera's eye to its Target. The perspective uses a 90
                // degree field of view, aspect w/h, near 0.1 and far 30.
                var clip = Vector4.Transform(new Vector4(point, 1f),
                    Matrix4.LookAt(form.camera.eye, form.camera.Target, Vector3.UnitY) *
                    Matrix4.CreatePerspectiveFieldOfView((float)Math.PI / 2f, (float)w / h, 0.1f, 30f));
                var at = Origin(form.glControl);
                // Clip coordinates divided by W fall in -1..1 and are mapped to pixels with y
                // flipped; a point straight ahead lands at (w/2, h/2).
                at.Offset((int)((clip.X / clip.W + 1) / 2 * w), (int)((1 - clip.Y / clip.W) / 2 * h));
                using (var pixel = new System.Drawing.Bitmap(1, 1))
                {
                    using (var screen = System.Drawing.Graphics.FromImage(pixel))
                        screen.CopyFromScreen(at, System.Drawing.Point.Empty, pixel.Size);
                    return pixel.GetPixel(0, 0);
                }
            });
        }

        /// <summary>Whether the window shows something other than the clear colour at a point of the world.</summary>
        static bool Drawn(loopForm form, Vector3 point) => Pixel(form, point).ToArgb() != System.Drawing.Color.MidnightBlue.ToArgb();

        [Fact]
        public void WindowDrawsBothStoreysAndKeepsRedrawingWhileIdle()
        {
            Run(form =>
            {
                // West of the house at half a storey's height, looking east along +x.
                On(form, () => { form.camera.Eye = new Vector3(-6f, 1.5f, 5f); form.camera.XAngle = 0; form.camera.YAngle = 0; return 0; });
                // Half a second lets the idle loop draw frames with the new camera.
                Thread.Sleep(500);
                // At x 2 the line of sight is inside the house: y 1.5 and 4.5 hit the two storeys,
                // while 8.5 is above the house and shows the clear colour.
                Assert.True(Drawn(form, new Vector3(2f, 1.5f, 5f)));
                Assert.True(Drawn(form, new Vector3(2f, 4.5f, 5f)));
                Assert.False(Drawn(form, new Vector3(2f, 8.5f, 5f)));
                Assert.True(Drawn(form, form.camera.Target));
                // Every Cube field of the form must have made its buffers by now.
                foreach (var field in typeof(loopForm).GetFields(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic))
                    if (field.FieldType == typeof(Cube)) Assert.True(((Cube)field.GetValue(form)).IsCreate, field.Name);
                // Turned away from the house, with no paint event, the next frames show sky.
                On(form, () => { form.camera.XAngle = Math.PI; return 0; });
                Thread.Sleep(500);
                Assert.False(Drawn(form, form.camera.Target));
            });
        }

        [Fact]
        public void NearerFacesHideFartherOnesWithTheirOwnNormalsAndIndexLists()
        {
            Run(form =>
            {
                // West of the entrance, looking east at its west face; the kitchen, walls and
                // rooms behind it are drawn after it.
                On(form, () => { form.camera.Eye = new Vector3(-6f, 1.5f, 0.9f); form.camera.XAngle = 0; form.camera.YAngle = 0; return 0; });
                Thread.Sleep(500);
                var face = new Vector3(0f, 1.5f, 0.9f);
                // Unlit, the face shows exactly cubeEnter's colour.
                var unlit = Pixel(form, face);
                Assert.Equal(On(form, () => form.cubeEnter.Color.ToArgb()), unlit.ToArgb());
                // Lit from the eye, a face that its own normal turns to the eye is no darker.
                On(form, () => { GL.Enable(EnableCap.Lighting); GL.Enable(EnableCap.Light0); GL.Enable(EnableCap.ColorMaterial); return 0; });
                Thread.Sleep(500);
                var lit = Pixel(form, face);
                Assert.True(lit.R >= unlit.R && lit.G >= unlit.G && lit.B >= unlit.B, $"{lit} is darker than {unlit}");
                // An element buffer left bound, as a sphere leaves its own, takes no cube's index lists.
                On(form, () =>
                {
                    // Lighting is turned off again so the last pixel can be compared with the
                    // unlit one.
                    GL.Disable(EnableCap.Lighting);
                    GL.GenBuffers(1, out int buffer);
                    GL.BindBuffer(BufferTarget.ElementArrayBuffer, buffer);
                    // A one-index buffer of 4 bytes stays bound to ElementArrayBuffer after the
                    // call returns.
                    GL.BufferData(BufferTarget.ElementArrayBuffer, (IntPtr)4, new[] { 0 }, BufferUsageHint.StaticDraw);
                    return 0;
                });
                Thread.Sleep(500);
                // The face must show the same unlit colour as before the buffer was bound.
                Assert.Equal(unlit.ToArgb(), Pixel(form, face).ToArgb());
            });
        }

        static void AssertNear(Vector3 expected, Vector3 actual) => Assert.True((expected - actual).Length < 1e-4, $"{actual} is not {expected}");

        [Fact]
        public void WasdMoveTheCameraAlongItsFacingAndPrintIt()
        {
            var output = new StringWriter();
            // Console output is captured so the printed angle and eye can be checked after Run
            // returns.
            Console.SetOut(output);
            Run(form =>
            {
                // Focus goes to the GL control, and the form's handle serves as the X window id
                // that windowfocus takes.
                string window = On(form, () => { form.glControl.Focus(); return form.Handle.ToString(); });
                Vector3 Press(string key)
                {
                    Xdo($"windowfocus {window} key {key}");
                    Thread.Sleep(300);
                    return On(form, () => form.camera.Eye);
                }
                // At angle pi/2 (sin 1, cos 0) the camera faces +z. w and s move the eye 0.5 along
                // z, a and d move it 0.5 along x, and each pair brings it back to (4.5, 8, -6).
                AssertNear(new Vector3(4.5f, 8f, -5.5f), Press("w"));
                AssertNear(new Vector3(4.5f, 8f, -6f), Press("s"));
                AssertNear(new Vector3(5f, 8f, -6f), Press("a"));
                AssertNear(new Vector3(4.5f, 8f, -6f), Press("d"));
            });
            Assert.Contains("angle:1.570796, sinx:1.000000, cosx:0.000000", output.ToString());
            Assert.Contains("x:4.500000, y:8.000000, z:-5.500000", output.ToString());
        }

        [Fact]
        public void RightPressesTurnTheCameraByThePointersMove()
        {
            var output = new StringWriter();
            Console.SetOut(output);
            Run(form =>
            {
                var at = On(form, () => form.glControl.PointToScreen(new System.Drawing.Point(100, 100)));
                // These are right clicks, not drags, and the first one sets XAngle to pi/2.
                Xdo($"mousemove {at.X} {at.Y} click 3");
                Thread.Sleep(300);
                Assert.Equal(Math.PI / 2, On(form, () => form.camera.XAngle), 6);
                // Moving 50 right and 20 up before the next click turns XAngle by 0.5, to
                // pi/2+0.5, and sets YAngle to -0.3. The printed 2.070796 is pi/2+0.5 to six
                // places.
                Xdo($"mousemove {at.X + 50} {at.Y - 20} click 3");
                Thread.Sleep(300);
                Assert.Equal(Math.PI / 2 + 0.5, On(form, () => form.camera.XAngle), 5);
                Assert.Equal(-0.3, On(form, () => form.camera.YAngle), 5);
            });
            Assert.Contains("xangle:2.070796", output.ToString());
        }

        [Fact]
        public void ResizingResetsTheViewportAndProjection()
        {
            Run(form =>
            {
                // After resizing to 400 by 300, the frames must have reset the viewport to the
                // full new size and the projection to a 4:3 aspect.
                On(form, () => { form.ClientSize = new System.Drawing.Size(400, 300); return 0; });
                Thread.Sleep(500);
                var viewport = new int[4];
                var projection = new float[16];
                On(form, () =>
                {
                    OpenTK.Graphics.OpenGL.GL.GetInteger(OpenTK.Graphics.OpenGL.GetPName.Viewport, viewport);
                    OpenTK.Graphics.OpenGL.GL.GetFloat(OpenTK.Graphics.OpenGL.GetPName.ProjectionMatrix, projection);
                    return 0;
                });
                Assert.Equal(new[] { 0, 0, 400, 300 }, viewport);
                var expected = Matrix4.CreatePerspectiveFieldOfView((float)Math.PI / 2f, 400f / 300f, 0.1f, 30f);
                // Only the two diagonal scale terms are compared, to four places; they sit at
                // indices 0 and 5 in either matrix order. For a 90 degree field at 4:3, M11 is
                // 0.75 and M22 is 1.
                Assert.Equal(expected.M11, projection[0], 4);
                Assert.Equal(expected.M22, projection[5], 4);
            });
        }

        [Fact]
        public void UIValueReadsAndWritesATextBoxFloat()
        {
            // The indexer needs no shown window: a parsable text reads as its float, any other
            // text as 0, and a write stores the float as text.
            using (var form = new loopForm())
            using (var text = new TextBox { Text = "2.5" })
            {
                Assert.Equal(2.5f, form[text]);
                text.Text = "house";
                Assert.Equal(0f, form[text]);
                form[text] = 1.5f;
                Assert.Equal("1.5", text.Text);
            }
        }

        [Fact]
        public void CameraTargetAndAngleRules()
        {
            // With both angles 0 the target lies EyeLength along +x from the eye; a YAngle of pi/2
            // turns it to +y.
            var camera = new Camera { Eye = new Vector3(1f, 2f, 3f), EyeLength = 5 };
            AssertNear(new Vector3(6f, 2f, 3f), camera.Target);
            camera.YAngle = Math.PI / 2;
            AssertNear(new Vector3(1f, 7f, 3f), camera.Target);

            // A negative length becomes 0.1, while 0 stays 0.
            camera.EyeLength = -1;
            Assert.Equal(0.1, camera.EyeLength);
            camera.EyeLength = 0;
            Assert.Equal(0, camera.EyeLength);

            // A YAngle out of range resets to 0: 3.2 does, -1 does not. UpAndDown adds, so -1 + 4
            // = 3 is kept and 3 + 0.2 = 3.2 resets.
            camera.YAngle = 3.2;
            Assert.Equal(0, camera.YAngle);
            camera.YAngle = -1;
            Assert.Equal(-1, camera.YAngle);
            camera.UpAndDown(4);
            Assert.Equal(3, camera.YAngle);
            camera.UpAndDown(0.2);
            Assert.Equal(0, camera.YAngle);

            // XAngle wraps at both ends: above 2 pi it becomes 0, below 0 it becomes 2 pi.
            // RightAndLeft adds, so 2 pi + 0.1 goes to 0. Rotate then takes 1 - 1.5 = -0.5 to 2 pi
            // and adds 0.5 to YAngle.
            camera.XAngle = 6.4;
            Assert.Equal(0, camera.XAngle);
            camera.XAngle = -0.1;
            Assert.Equal(2 * Math.PI, camera.XAngle);
            camera.RightAndLeft(0.1);
            Assert.Equal(0, camera.XAngle);
            camera.RightAndLeft(1);
            camera.Rotate(-1.5, 0.5);
            Assert.Equal(2 * Math.PI, camera.XAngle);
            Assert.Equal(0.5, camera.YAngle);
        }

        [Fact]
        public void T2N3V3EqualValuesHashEqualAndNaNEqualsItself()
        {
            // Equal fields give equal values and equal hash codes; a position differing in z, or a
            // string, is unequal.
            var a = new T2N3V3(new Vector2(0.5f, 1f), Vector3.UnitY, new Vector3(1f, 2f, 3f));
            var b = new T2N3V3(new Vector2(0.5f, 1f), Vector3.UnitY, new Vector3(1f, 2f, 3f));
            Assert.True(a.Equals(b));
            Assert.True(a.Equals((object)b));
            Assert.Equal(a.GetHashCode(), b.GetHashCode());
            Assert.False(a.Equals(new T2N3V3(new Vector2(0.5f, 1f), Vector3.UnitY, new Vector3(1f, 2f, 4f))));
            Assert.False(a.Equals("house"));
            // Equals must hold for a NaN position compared with itself, even though a float NaN is
            // never == to itself.
            var nan = new T2N3V3(Vector2.Zero, Vector3.UnitZ, new Vector3(float.NaN, 0f, 0f));
            Assert.True(nan.Equals(nan));
        }
    }
}
