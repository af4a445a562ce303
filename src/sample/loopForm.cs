using Microsoft.FSharp.Core;
using OpenTK;
using OpenTK.Graphics.OpenGL;
using static sample.Shape;
using System;
using System.Windows.Forms;

namespace sample
{
    [Serializable]
    public class loopForm : Form
    {
        internal Camera camera;
        internal float turnScale;
        internal double moveStep;
        internal OpenTK.GLControl glControl;
        internal Cube cubeEnter;
        internal Cube cubeParlor;
        internal Cube cubeBalcony1;
        internal Cube cubeBalcony2;
        internal Cube cubeBalcony3;
        internal Cube cubeKitchen;
        internal Cube cubeBathroom;
        internal Cube cubeGallery;
        internal Cube cubeMasterBedroom;
        internal Cube cubeSecondbedroom;
        internal Cube cubeWall1;
        internal Cube cubeWall2;
        internal Cube cubeWall3;
        internal Cube cubeWall4;
        internal Cube cubeWall5;
        internal Cube cubeWall6;
        internal Cube cubeBathroom1;
        internal Cube cubeBathroom2;
        internal Cube cubeFence1;
        internal Cube cubeFence2;
        internal Cube cubeFence3;
        internal Cube cubeFence4;
        internal Cube cubeWall7;
        internal Cube cubeWall8;
        internal Cube cubePillar;
        internal Cube cubePillar2;
        internal Vector2 oldMouseLocation;
        private EventHandler idleHandler;

        public loopForm()
        {
            this.ClientSize = new System.Drawing.Size(800, 600);
            this.glControl = new OpenTK.GLControl { Dock = DockStyle.Fill };
            this.glControl.Resize += (sender, args) => this.resize(args);
            this.glControl.Paint += (sender, args) => this.paint(args);
            this.glControl.MouseDown += (sender, args) => this.mouseDown(args);
            this.glControl.KeyDown += (sender, args) => this.keyDown(args);
            this.Controls.Add(this.glControl);
            // South of the house, above the ground floor's roof line, looking north along +z and
            // down at it.
            this.camera = new Camera { Eye = new Vector3(4.5f, 8f, -6f), EyeLength = 1.0, XAngle = Math.PI / 2, YAngle = -0.5 };
            this.turnScale = 0.1f;
            this.moveStep = 0.5;
            // Rooms are one storey (3) high and run from their corner in Render to the next room's;
            // balconies are floor slabs. Walls are 0.1 thick, fences are rails 1 above the ground,
            // pillars carry the balconies above.
            this.cubeEnter = Box(1.5f, 3f, 1.8f);
            this.cubeParlor = Box(3.9f, 3f, 6.3f);
            this.cubeBalcony1 = Box(3.9f, 0.2f, 1.9f);
            this.cubeBalcony2 = Box(1.6f, 0.2f, 2.1f);
            this.cubeBalcony3 = Box(3.6f, 0.2f, 1.2f);
            this.cubeKitchen = Box(4.5f, 3f, 1.8f);
            this.cubeBathroom = Box(2.1f, 3f, 2.1f);
            this.cubeGallery = Box(2.1f, 3f, 1.2f);
            this.cubeMasterBedroom = Box(3.6f, 3f, 3.9f);
            this.cubeSecondbedroom = Box(3f, 3f, 3.3f);
            this.cubeWall1 = Box(1.5f, 3f, 0.1f);
            this.cubeWall2 = Box(0.1f, 3f, 1.8f);
            this.cubeWall3 = Box(4.5f, 3f, 0.1f);
            this.cubeWall4 = Box(0.1f, 3f, 1.8f);
            this.cubeWall5 = Box(3f, 3f, 0.1f);
            this.cubeWall6 = Box(0.1f, 3f, 3.9f);
            this.cubeWall7 = Box(2.1f, 3f, 0.1f);
            this.cubeWall8 = Box(1.5f, 3f, 0.1f);
            this.cubeBathroom1 = Box(2.1f, 3f, 0.1f);
            this.cubeBathroom2 = Box(0.1f, 3f, 2.1f);
            this.cubeFence1 = Box(0.1f, 0.2f, 1.9f);
            this.cubeFence2 = Box(2.3f, 0.2f, 0.1f);
            this.cubeFence3 = Box(0.1f, 0.2f, 2.1f);
            this.cubeFence4 = Box(1.6f, 0.2f, 0.1f);
            this.cubePillar = Box(0.1f, 3f, 0.1f);
            this.cubePillar2 = Box(0.1f, 3f, 0.1f);
        }

        /// <summary>
        /// A cube of the given size with its corners centred on its origin, in the order that
        /// Cube.Draw reads them, so that its translation by corner 0 puts its lowest corner where
        /// Render places it.
        /// </summary>
        private static Cube Box(float x, float y, float z)
        {
            float a = x / 2f, b = y / 2f, c = z / 2f;
            return new Cube
            {
                v8 = new[]
                {
                    new Vector3(a, b, c), new Vector3(-a, b, c), new Vector3(-a, -b, c), new Vector3(a, -b, c),
                    new Vector3(a, b, -c), new Vector3(-a, b, -c), new Vector3(-a, -b, -c), new Vector3(a, -b, -c),
                }
            };
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            GL.ClearColor(System.Drawing.Color.MidnightBlue);
            this.idleHandler = (sender, args) => this.idle(args);
            Application.Idle += this.idleHandler;
            // Nearer faces hide farther ones, whatever order they are drawn in.
            GL.Enable(EnableCap.DepthTest);
            // Counter-clockwise faces are front faces, and back faces are culled.
            GL.FrontFace(FrontFaceDirection.Ccw);
            GL.Enable(EnableCap.PointSmooth);
            GL.Enable(EnableCap.CullFace);
            GL.CullFace(CullFaceMode.Back);
            GL.PolygonMode(MaterialFace.Front, PolygonMode.Fill);
            GL.PolygonMode(MaterialFace.Back, PolygonMode.Line);
        }

        /// <summary>
        /// Application.Idle is static, so the closed form leaves it, or it would stay alive and
        /// keep rendering.
        /// </summary>
        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            Application.Idle -= this.idleHandler;
            base.OnFormClosed(e);
        }

        public void resize(EventArgs e)
        {
            GL.Viewport(0, 0, this.glControl.ClientSize.Width, this.glControl.ClientSize.Height);
            // A 90° field of view with depth from 0.1 to 30 units. A zero client height makes the
            // aspect ratio infinite or NaN, so the projection is unusable until the next resize.
            Matrix4 projection = Matrix4.CreatePerspectiveFieldOfView((float)Math.PI / 2f, (float)this.glControl.ClientSize.Width / this.glControl.ClientSize.Height, 0.1f, 30f);
            GL.MatrixMode(MatrixMode.Projection);
            GL.LoadMatrix(ref projection);
        }

        public void paint(PaintEventArgs e)
        {
            this.Render.Invoke(null);
        }

        public void idle(EventArgs e)
        {
            // Renders back to back while no window messages are waiting, so frames run
            // continuously rather than only on paint.
            while (this.glControl.IsIdle)
                this.Render.Invoke(null);
        }

        public void mouseDown(MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Right)
            {
                // Vector2.Zero means "no previous point", so a press exactly at pixel (0,0)
                // records a start point instead of turning the camera.
                if (this.oldMouseLocation == Vector2.Zero)
                {
                    this.oldMouseLocation = new Vector2(e.X, e.Y);
                }
                else
                {
                    float dx = e.X - this.oldMouseLocation.X;
                    float dy = e.Y - this.oldMouseLocation.Y;
                    // The pixel delta is scaled by turnScale * 0.1, and y is negated so dragging
                    // up turns upward. With turnScale = 1, a 10-pixel drag turns by 1.
                    this.camera.Rotate(dx * this.turnScale * 0.1f, dy * this.turnScale * -0.1f);
                }
            }
            // The point is stored even for other buttons, so the next right press measures from
            // wherever the last press of any button was.
            this.oldMouseLocation = new Vector2(e.X, e.Y);
        }

        public void keyDown(KeyEventArgs e)
        {
            switch (e.KeyCode)
            {
                // A moves along +x and D along -x by moveStep per key press; W and S do the same
                // along z.
                case Keys.A:
                    this.camera.Translate(this.moveStep, 0, 0);
                    break;
                case Keys.D:
                    this.camera.Translate(-this.moveStep, 0, 0);
                    break;
                case Keys.S:
                    this.camera.Translate(0, 0, -this.moveStep);
                    break;
                case Keys.W:
                    this.camera.Translate(0, 0, this.moveStep);
                    break;
            }
        }

        [System.Runtime.CompilerServices.IndexerName("UIValue")]
        public float this[TextBox text]
        {
            get
            {
                float result = 0.0f;
                // When the text does not parse, the result is 0, and parsing follows the current
                // culture.
                float.TryParse(text.Text, out result);
                return result;
            }
            set
            {
                text.Text = value.ToString();
            }
        }

        public FSharpFunc<Unit, Unit> Render
        {
            // Reading this property draws and presents a whole frame; the function it returns does
            // nothing. Every access, even one meant only to fetch the function, costs a full
            // redraw.
            get
            {
                GL.Clear(ClearBufferMask.ColorBufferBit | ClearBufferMask.DepthBufferBit);
                // The view matrix is loaded before this frame's cubes are drawn, so camera moves
                // show in the same frame, and the cubes go on the modelview matrix even after a
                // resize has left the projection matrix current.
                Matrix4 view = Matrix4.LookAt(this.camera.eye, this.camera.Target, Vector3.UnitY);
                GL.MatrixMode(MatrixMode.Modelview);
                GL.LoadMatrix(ref view);
                DrawCube(this.cubeEnter, Vector3.Zero);
                DrawCube(this.cubeParlor, 0.0f, 0.0f, 1.8f);
                DrawCube(this.cubeBalcony1, 0.0f, 0.0f, 8.1f);
                DrawCube(this.cubeBalcony2, 2.3f, 0.0f, 10f);
                DrawCube(this.cubeBalcony3, 3.9f, 0.0f, 9f);
                DrawCube(this.cubeKitchen, 1.5f, 0.0f, 0.0f);
                DrawCube(this.cubeBathroom, 3.9f, 0.0f, 1.8f);
                DrawCube(this.cubeGallery, 3.9f, 0.0f, 3.9f);
                DrawCube(this.cubeMasterBedroom, 3.9f, 0.0f, 5.1f);
                DrawCube(this.cubeSecondbedroom, 6f, 0.0f, 1.8f);
                DrawCube(this.cubeWall1, Vector3.Zero);
                DrawCube(this.cubeWall2, new Vector3(1.5f, 0.0f, 0.0f));
                DrawCube(this.cubeWall3, new Vector3(1.5f, 0.0f, 0.0f));
                DrawCube(this.cubeWall4, new Vector3(6f, 0.0f, 0.0f));
                DrawCube(this.cubeWall5, new Vector3(6f, 0.0f, 1.8f));
                // One wall cube is placed at three positions, so changing its size moves all three
                // walls.
                DrawCube(this.cubeWall6, new Vector3(9f, 0.0f, 1.8f));
                DrawCube(this.cubeWall6, new Vector3(7.5f, 0.0f, 5.1f));
                DrawCube(this.cubeWall6, new Vector3(3.9f, 0.0f, 5.1f));
                DrawCube(this.cubeWall7, new Vector3(3.9f, 0.0f, 9f));
                DrawCube(this.cubeWall8, new Vector3(6f, 0.0f, 9f));
                // The same bathroom-part cube is drawn at two positions.
                DrawCube(this.cubeBathroom1, new Vector3(3.9f, 0.0f, 1.8f));
                DrawCube(this.cubeBathroom2, new Vector3(3.9f, 0.0f, 1.8f));
                DrawCube(this.cubeBathroom2, new Vector3(6f, 0.0f, 1.8f));
                DrawCube(this.cubeFence1, 0.0f, 1f, 8.1f);
                DrawCube(this.cubeFence2, 0.0f, 1f, 10f);
                DrawCube(this.cubeFence3, 2.3f, 1f, 10f);
                DrawCube(this.cubeFence4, 2.3f, 1f, 12.1f);
                DrawCube(this.cubePillar, new Vector3(2.3f, 0.0f, 12f));
                DrawCube(this.cubePillar, new Vector3(2.3f, 0.0f, 9.9f));
                DrawCube(this.cubePillar2, new Vector3(0.0f, 0.0f, 9.9f));
                // The second storey reuses the ground-floor room cubes lifted 3 units in y. Only
                // the rooms are repeated; walls, fences and pillars exist on the ground floor
                // only. Push/Pop keeps the lift out of the camera matrix.
                GL.PushMatrix();
                GL.Translate(0.0f, 3f, 0.0f);
                DrawCube(this.cubeEnter, Vector3.Zero);
                DrawCube(this.cubeParlor, 0.0f, 0.0f, 1.8f);
                DrawCube(this.cubeBalcony1, 0.0f, 0.0f, 8.1f);
                DrawCube(this.cubeBalcony2, 2.3f, 0.0f, 10f);
                DrawCube(this.cubeBalcony3, 3.9f, 0.0f, 9f);
                DrawCube(this.cubeKitchen, 1.5f, 0.0f, 0.0f);
                DrawCube(this.cubeBathroom, 3.9f, 0.0f, 1.8f);
                DrawCube(this.cubeGallery, 3.9f, 0.0f, 3.9f);
                DrawCube(this.cubeMasterBedroom, 3.9f, 0.0f, 5.1f);
                DrawCube(this.cubeSecondbedroom, 6f, 0.0f, 1.8f);
                GL.PopMatrix();
                this.glControl.SwapBuffers();
                return FSharpFunc<Unit, Unit>.FromConverter(unit => null);
            }
        }

        public void DrawCube(Cube cube, Vector3 pos)
        {
            DrawCube(cube, pos, cube.Index);
        }

        public void DrawCube(Cube cube, float x, float y, float z)
        {
            DrawCube(cube, new Vector3(x, y, z), cube.Index);
        }

        public void DrawCube(Cube cube, float x, float y, float z, int index)
        {
            DrawCube(cube, new Vector3(x, y, z), index);
        }

        /// <summary>
        /// Sets cube.Index and leaves it set. The overloads without an index pass the cube's
        /// current Index, so a later plain call keeps whatever index was set last.
        /// </summary>
        public void DrawCube(Cube cube, Vector3 pos, int index)
        {
            // Push/Pop confines the translation to this one cube, so positions are absolute and do
            // not add up across calls.
            GL.PushMatrix();
            cube.Index = index;
            GL.Translate(pos);
            cube.Draw();
            GL.PopMatrix();
        }
    }
}
