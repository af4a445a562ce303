/*
 * Holds OpenGL drawing helpers built on OpenTK and F# core types. They cover a vertex struct with
 * texture coordinate, normal and position, and an abstract shape that keeps buffer names and a
 * created flag. A cube uploads its eight corners to a vertex buffer on first draw, and a camera
 * derives a look-at target from an eye position and two angles. Shapes set themselves up lazily:
 * Draw calls Init while the created flag is false, and Init sets that flag after filling the
 * buffer, so later draws reuse the buffer. The camera's setters reset out-of-range values, and
 * Translate and XAngle write values to the console through F# printf, using chains of small
 * function objects that take three numbers one at a time.
 */
using System;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace sample
{
    public static partial class Shape
    {
        /// <summary>
        /// Value type compared field by field; the overloads that take a comparer implement
        /// IStructuralEquatable, so F# structural comparers can hash and compare it.
        /// </summary>
        [Serializable]
        public struct T2N3V3 : IEquatable<T2N3V3>, System.Collections.IStructuralEquatable
        {
            public OpenTK.Vector2 TexCoord;
            public OpenTK.Vector3 Normal;
            public OpenTK.Vector3 Position;

            /// <summary>
            /// Combines the three field hashes in the order Position, Normal, TexCoord: each step
            /// adds a fixed constant, the field hash and a shifted mix of the running value (num
            /// &lt;&lt; 6 plus num &gt;&gt; 2), so the result depends on which field holds which
            /// value.
            /// </summary>
            public int GetHashCode(System.Collections.IEqualityComparer comp)
            {
                // Starting at zero makes the first shifted term zero, so after the Position step
                // num is just the constant plus Position's hash.
                int num = 0;
                num = -1640531527 + LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<OpenTK.Vector3>(comp, Position) + ((num << 6) + (num >> 2));
                num = -1640531527 + LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<OpenTK.Vector3>(comp, Normal) + ((num << 6) + (num >> 2));
                num = -1640531527 + LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<OpenTK.Vector2>(comp, TexCoord) + ((num << 6) + (num >> 2));
                return num;
            }

            /// <summary>
            /// Delegates to the comparer overload with F#'s generic equality comparer, so plain
            /// .NET hashing and F# structural hashing give the same value.
            /// </summary>
            public override int GetHashCode()
            {
                return this.GetHashCode(LanguagePrimitives.GenericEqualityComparer);
            }

            /// <summary>
            /// Returns false for null or any object that is not a T2N3V3; otherwise compares
            /// TexCoord, then Normal, then Position with the given comparer, and the nested
            /// conditionals stop at the first mismatch.
            /// </summary>
            public bool Equals(object obj, System.Collections.IEqualityComparer comp)
            {
                if (!(obj is T2N3V3)) return false; else
                {
                    var other = (T2N3V3)obj;
                    return LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<OpenTK.Vector2>(comp, this.TexCoord, other.TexCoord) ? LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<OpenTK.Vector3>(comp, this.Normal, other.Normal) ? LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<OpenTK.Vector3>(comp, this.Position, other.Position) : false : false;
                }
            }

            /// <summary>
            /// Takes texture coordinate, normal and position in that order and copies each into its
            /// field.
            /// </summary>
            public T2N3V3(OpenTK.Vector2 v, OpenTK.Vector3 n, OpenTK.Vector3 p)
            {
                TexCoord = v;
                Normal = n;
                Position = p;
            }

            public bool Equals(T2N3V3 other) {
                // float.Equals treats NaN components as equal to themselves, where the vectors' own
                // Equals, which the ER comparison calls, does not. This keeps Equals reflexive for
                // use as a dictionary key.
                return TexCoord.X.Equals(other.TexCoord.X) && TexCoord.Y.Equals(other.TexCoord.Y)
                    && Normal.X.Equals(other.Normal.X) && Normal.Y.Equals(other.Normal.Y) && Normal.Z.Equals(other.Normal.Z)
                    && Position.X.Equals(other.Position.X) && Position.Y.Equals(other.Position.Y) && Position.Z.Equals(other.Position.Z);
            }

            /// <summary>
            /// Unboxes only when obj is a T2N3V3, so null or another type gives false instead of an
            /// exception; a match goes to the per-component float comparison above.
            /// </summary>
            public override bool Equals(object obj) {
                return obj is T2N3V3 ? this.Equals((T2N3V3)obj) : false;
            }
        }

        /// <summary>
        /// Writes value to Console.Out with F#'s %A formatting followed by a newline; PrintFunc
        /// calls it for each value it receives.
        /// </summary>
        internal static void PrintValue<T>(T value)
        {
            // The format's type parameters say the resulting printer takes one T and returns unit.
            var format = new Microsoft.FSharp.Core.PrintfFormat<FSharpFunc<T, Unit>, System.IO.TextWriter, Unit, Unit, T>("%A");
            PrintfModule.PrintFormatLineToTextWriter<FSharpFunc<T, Unit>>(
                Console.Out, format).Invoke(value);
        }

        /// <summary>
        /// Base for drawable shapes: the fields hold GL buffer names, an element count and whether
        /// Init has run, and the properties read and write them unchanged. Subclasses draw in Draw
        /// and allocate GL resources in Init.
        /// </summary>
        [Serializable]
        public abstract class ShapeBase
        {
            /// <summary>
            /// False until Init sets it; Cube.Draw reads it to decide whether to call Init first.
            /// </summary>
            internal bool bCreate;
            /// <summary>
            /// Vertex buffer name from GL.GenBuffers; zero until Init stores one.
            /// </summary>
            internal int vi;
            internal int ei;
            internal int count;

            public int vboID
            {
                get { return vi; }

                set { vi = value; }
            }

            public int eboID
            {
                get { return ei; }
                set { ei = value; }
            }

            public int ElementCount
            {
                get { return count; }
                set { count = value; }
            }

            public bool IsCreate
            {
                get { return bCreate; }
                set { bCreate = value; }
            }

            public abstract void Draw();

            /// <summary>
            /// Each read builds a new function object whose Invoke does nothing and returns unit.
            /// </summary>
            public FSharpFunc<Unit, Unit> InitQ => new InitQFunc();

            public abstract void Init();
        }

        [Serializable]
        internal class InitQFunc : FSharpFunc<Unit, Unit>
        {
            internal InitQFunc()
            {
            }

            public override Unit Invoke(Unit unitVar0)
            {
                // Null is how the F# unit value is represented.
                return null;
            }
        }

        /// <summary>
        /// Generic function value: Specialize yields a printing function for whatever type argument
        /// is requested.
        /// </summary>
        [Serializable]
        internal class PrintTypeFunc : FSharpTypeFunc
        {
            internal PrintTypeFunc()
            {
            }

            public override object Specialize<T>()
            {
                return new PrintFunc<T>(this);
            }
        }

        [Serializable]
        internal class PrintFunc<T> : FSharpFunc<T, Unit>
        {
            [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
            public PrintTypeFunc typeFunc;

            internal PrintFunc(PrintTypeFunc e)
            {
                this.typeFunc = e;
            }

            /// <summary>
            /// Prints the value through PrintValue and returns unit as null.
            /// </summary>
            public override Unit Invoke(T value)
            {
                PrintValue<T>(value);
                return null;
            }
        }

        /// <summary>
        /// Cube drawn from the corner positions in v8: Init uploads them to a vertex buffer once,
        /// and Draw issues six faces of two triangles each from inline index lists.
        /// </summary>
        [Serializable]
        public class Cube : ShapeBase
        {
            /// <summary>
            /// Selects a corner of v8 to move the cube to; values outside 0 to 7 leave it
            /// untranslated.
            /// </summary>
            internal int index;
            internal System.Drawing.Color color;
            /// <summary>
            /// Must hold at least eight corners before the first Draw or Init, since Init uploads
            /// its whole length and the face lists use indices 0 to 7.
            /// </summary>
            internal OpenTK.Vector3[] v8;

            public override void Draw()
            {
                // The first draw creates the buffer and the color; later draws skip this because
                // Init sets bCreate.
                if (!bCreate)
                {
                    Init();
                }

                // Positions come from the bound vertex buffer, so only the vertex array is
                // enabled.
                OpenTK.Graphics.OpenGL.GL.EnableClientState(OpenTK.Graphics.OpenGL.ArrayCap.VertexArray);
                // The cube has no normal array: the per-face Normal3 calls below give the normals.
                OpenTK.Graphics.OpenGL.GL.DisableClientState(OpenTK.Graphics.OpenGL.ArrayCap.NormalArray);
                // Binding this cube's buffer makes the zero offset given to VertexPointer below
                // point into it.
                OpenTK.Graphics.OpenGL.GL.BindBuffer(OpenTK.Graphics.OpenGL.BufferTarget.ArrayBuffer, this.vi);
                // The face index lists below are client arrays, so no element buffer, such as the
                // one a sphere leaves bound, may be bound while they are drawn.
                OpenTK.Graphics.OpenGL.GL.BindBuffer(OpenTK.Graphics.OpenGL.BufferTarget.ElementArrayBuffer, 0);
                // Three floats per vertex with no gaps, matching the Vector3 array uploaded in
                // Init.
                OpenTK.Graphics.OpenGL.GL.VertexPointer(3, OpenTK.Graphics.OpenGL.VertexPointerType.Float, 0, IntPtr.Zero);
                // Saves the modelview matrix so the translation affects only this cube; PopMatrix
                // at the end restores it.
                OpenTK.Graphics.OpenGL.GL.PushMatrix();
                if ((index >= 0) && (index < 8))
                {
                    // Example: index 2 moves the cube by the position of its own corner v8[2].
                    OpenTK.Graphics.OpenGL.GL.Translate(v8[index]);
                }

                // The color picked in Init applies to every face.
                OpenTK.Graphics.OpenGL.GL.Color3(Color);
                // Each face sets its normal first, since a normal given with Normal3 stays in
                // effect until changed; each face's four corner indices a, b, c, d are split into
                // triangles a,b,c and a,c,d.
                OpenTK.Graphics.OpenGL.GL.Normal3(OpenTK.Vector3.UnitZ);
                // Face through corners 0, 1, 2 and 3 with normal +Z; the five faces after it
                // follow the same pattern.
                OpenTK.Graphics.OpenGL.GL.DrawElements(OpenTK.Graphics.OpenGL.BeginMode.Triangles, 6, OpenTK.Graphics.OpenGL.DrawElementsType.UnsignedInt, new int[] { 0, 1, 2, 0, 2, 3 });
                OpenTK.Graphics.OpenGL.GL.Normal3(OpenTK.Vector3.UnitY);
                OpenTK.Graphics.OpenGL.GL.DrawElements(OpenTK.Graphics.OpenGL.BeginMode.Triangles, 6, OpenTK.Graphics.OpenGL.DrawElementsType.UnsignedInt, new int[] { 4, 5, 1, 4, 1, 0 });
                OpenTK.Graphics.OpenGL.GL.Normal3(OpenTK.Vector3.UnitX);
                OpenTK.Graphics.OpenGL.GL.DrawElements(OpenTK.Graphics.OpenGL.BeginMode.Triangles, 6, OpenTK.Graphics.OpenGL.DrawElementsType.UnsignedInt, new int[] { 4, 0, 3, 4, 3, 7 });
                OpenTK.Graphics.OpenGL.GL.Normal3(-OpenTK.Vector3.UnitY);
                OpenTK.Graphics.OpenGL.GL.DrawElements(OpenTK.Graphics.OpenGL.BeginMode.Triangles, 6, OpenTK.Graphics.OpenGL.DrawElementsType.UnsignedInt, new int[] { 3, 2, 6, 3, 6, 7 });
                OpenTK.Graphics.OpenGL.GL.Normal3(-OpenTK.Vector3.UnitX);
                OpenTK.Graphics.OpenGL.GL.DrawElements(OpenTK.Graphics.OpenGL.BeginMode.Triangles, 6, OpenTK.Graphics.OpenGL.DrawElementsType.UnsignedInt, new int[] { 1, 5, 6, 1, 6, 2 });
                OpenTK.Graphics.OpenGL.GL.Normal3(-OpenTK.Vector3.UnitZ);
                OpenTK.Graphics.OpenGL.GL.DrawElements(OpenTK.Graphics.OpenGL.BeginMode.Triangles, 6, OpenTK.Graphics.OpenGL.DrawElementsType.UnsignedInt, new int[] { 5, 4, 7, 5, 7, 6 });
                OpenTK.Graphics.OpenGL.GL.PopMatrix();
            }

            /// <summary>
            /// Creates one buffer, uploads v8 with StaticDraw, stores the name in vi and marks the
            /// shape created, then picks a color.
            /// </summary>
            public override void Init()
            {
                int buffer = 0;
                OpenTK.Graphics.OpenGL.GL.GenBuffers(1, out buffer);
                OpenTK.Graphics.OpenGL.GL.BindBuffer(OpenTK.Graphics.OpenGL.BufferTarget.ArrayBuffer, buffer);
                // Size is Vector3.SizeInBytes (12 bytes) times the corner count, for example 96
                // bytes for eight corners.
                OpenTK.Graphics.OpenGL.GL.BufferData(OpenTK.Graphics.OpenGL.BufferTarget.ArrayBuffer, new IntPtr(OpenTK.Vector3.SizeInBytes * v8.Length), v8, OpenTK.Graphics.OpenGL.BufferUsageHint.StaticDraw);
                vi = buffer;
                bCreate = true;
                // Seeding from GetHashCode gives each instance its own sequence, so cubes with
                // different hashes usually get different colors.
                var random = new Random(GetHashCode());
                // Random.Next(0, 255) excludes its upper bound, so each channel lies in 0 to 254;
                // FromArgb with three values makes the color fully opaque.
                Color = System.Drawing.Color.FromArgb(random.Next(0, 255), random.Next(0, 255), random.Next(0, 255));
            }

            public int Index
            {
                get { return index; }
                set { index = value; }
            }

            public System.Drawing.Color Color
            {
                get { return color; }
                set { color = value; }
            }
        }

        /// <summary>
        /// Camera described by an eye position, a distance and two angles: XAngle turns around the
        /// vertical axis, YAngle tilts up or down, and Target places the look-at point eyeLength
        /// away in that direction.
        /// </summary>
        [Serializable]
        public class Camera
        {
            internal OpenTK.Vector3 eye;
            internal double eyeLength;
            internal double yangle;
            internal double xangle;

            public OpenTK.Vector3 Eye {
                get { return eye; }
                set { eye = value; }
            }

            public double EyeLength
            {
                get { return eyeLength; }
                set {
                    // Negative lengths become 0.1; zero and positive values are kept as given.
                    if (value < 0.0)
                    {
                        eyeLength = 0.1;
                    }
                    else
                    {
                        eyeLength = value;
                    }
                }
            }

            public double YAngle {
                get { return yangle; }
                set {
                    // Values above pi reset to zero; negative values are stored unchanged.
                    if (value > Math.PI)
                    {
                        yangle = 0.0;
                    }
                    else
                    {
                        yangle = value;
                    }
                }
            }

            public double XAngle {
                get { return xangle; }
                set {
                    // Each assignment logs the requested value, before any wrapping, as xangle:%f.
                    var format = new Microsoft.FSharp.Core.PrintfFormat<FSharpFunc<double, Unit>, System.IO.TextWriter, Unit, Unit, double>("xangle:%f");
                    PrintfModule.PrintFormatLineToTextWriter<FSharpFunc<double, Unit>>(
                        Console.Out, format).Invoke(value);
                    // Wraps the angle into 0 to 2pi: 6.3 becomes 0, and -0.1 becomes 2pi.
                    if (value > (2.0 * Math.PI))
                    {
                        xangle = 0.0;
                    }
                    else if (value < 0.0)
                    {
                        xangle = (2.0 * Math.PI);
                    }
                    else
                    {
                        xangle = value;
                    }
                }
            }

            /// <summary>
            /// Spherical offset from eye: horizontal is the cosine of the tilt, so the x and z
            /// parts shrink as YAngle grows. Example: eye at origin, eyeLength 2 and both angles 0
            /// give (2, 0, 0); YAngle pi/2 gives about (0, 2, 0).
            /// </summary>
            public OpenTK.Vector3 Target
            {
                get {
                    double horizontal = Math.Cos(this.yangle);
                    var x = (eye.X + this.eyeLength * horizontal * Math.Cos(this.xangle));
                    var y = (eye.Y + this.eyeLength * Math.Sin(this.yangle));
                    var z = (eye.Z + this.eyeLength * horizontal * Math.Sin(this.xangle));
                    return new OpenTK.Vector3((float)x, (float)y, (float)z);
                }
            }

            public void Translate(double x, double y, double z)
            {
                // Movement is relative to the heading: with xangle 0 (sinx 0, cosx 1), nx = eye.X
                // + z and nz = eye.Z - x, so z moves along +X and x along -Z; y always moves
                // straight up or down.
                double sinx = Math.Sin(this.xangle);
                double cosx = Math.Cos(this.xangle);
                double nx, ny, nz;
                nx = eye.X + x * sinx + z * cosx;
                ny = eye.Y + y;
                nz = eye.Z + z * sinx - x * cosx;
                Microsoft.FSharp.Core.FSharpFunc<double,Microsoft.FSharp.Core.FSharpFunc<double, Microsoft.FSharp.Core.FSharpFunc<double, Microsoft.FSharp.Core.Unit>>> print;
                var format = new Microsoft.FSharp.Core.PrintfFormat<FSharpFunc<double, FSharpFunc<double, FSharpFunc<double, Unit>>>, System.IO.TextWriter, Unit, Unit, Tuple<double, double, double>>("angle:%f, sinx:%f, cosx:%f");
                print = PrintfModule.PrintFormatLineToTextWriter<FSharpFunc<double, FSharpFunc<double, FSharpFunc<double, Unit>>>>(
                    Console.Out, format);
                // Logs the angle with its sine and cosine: AngleLog1 wraps the curried printer,
                // and InvokeFast applies the three values to it one at a time.
                FSharpFunc<double, double>.InvokeFast<double, Unit>(new AngleLog1(print), this.xangle, sinx, cosx);
                format = new Microsoft.FSharp.Core.PrintfFormat<FSharpFunc<double, FSharpFunc<double, FSharpFunc<double, Unit>>>, System.IO.TextWriter, Unit, Unit, Tuple<double, double, double>>("x:%f, y:%f, z:%f");
                print = PrintfModule.PrintFormatLineToTextWriter<FSharpFunc<double, FSharpFunc<double, FSharpFunc<double, Unit>>>>(
                    Console.Out, format);
                // Logs the new position with the second format before eye is replaced.
                FSharpFunc<double, double>.InvokeFast<double, Unit>(new PositionLog1(print), nx, ny, nz);
                // The double results are narrowed to float for the Vector3.
                eye = new OpenTK.Vector3((float) nx, (float) ny, (float) nz);

            }

            public void UpAndDown(double y)
            {
                // Goes through the YAngle setter, so its reset rule applies to the sum.
                YAngle = this.yangle + y;
            }

            public void RightAndLeft(double x)
            {
                // Goes through the XAngle setter, so the sum is logged and wrapped into 0 to 2pi.
                XAngle = this.xangle + x;
            }

            /// <summary>
            /// Updates tilt before turn, each through its setter, so only the turn value is logged.
            /// </summary>
            public void Rotate(double x, double y)
            {
                YAngle = yangle + y;
                XAngle = xangle + x;
            }
        }

        /// <summary>
        /// Last link of the angle-logging chain: holds the printer after two arguments and applies
        /// the third.
        /// </summary>
        [Serializable]
        internal class AngleLog3 : FSharpFunc<double, Unit>
        {
            [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
            public FSharpFunc<double, Unit> clo3;

            internal AngleLog3(FSharpFunc<double, Unit> clo3)
            {
                this.clo3 = clo3;
            }

            public override Unit Invoke(double arg30)
            {
                return this.clo3.Invoke(arg30);
            }
        }

        /// <summary>
        /// Middle link: applies the second argument to the held function and wraps the result in
        /// AngleLog3.
        /// </summary>
        [Serializable]
        internal class AngleLog2 : FSharpFunc<double,FSharpFunc<double,Unit>>
        {
            [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
            public FSharpFunc<double, FSharpFunc<double, Unit>> clo2;

            internal AngleLog2(FSharpFunc<double, FSharpFunc<double, Unit>> clo2)
            {
                this.clo2 = clo2;
            }
            public override FSharpFunc<double, Unit> Invoke(double arg20)
            {
                var clo3 = this.clo2.Invoke(arg20);
                return new AngleLog3(clo3);
            }
        }

        /// <summary>
        /// First link: applies the first argument to the curried printer and wraps the result in
        /// AngleLog2, so each step keeps the chain's shape.
        /// </summary>
        [Serializable]
        internal class AngleLog1 : FSharpFunc<double, FSharpFunc<double, FSharpFunc<double,Unit>>>
        {
            [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
            public FSharpFunc<double, FSharpFunc<double, FSharpFunc<double, Unit>>> clo1;

            internal AngleLog1(FSharpFunc<double, FSharpFunc<double, FSharpFunc<double, Unit>>> clo1)
            {
                this.clo1 = clo1;
            }

            public override FSharpFunc<double, FSharpFunc<double, Unit>> Invoke(double arg10)
            {
                var clo2 = this.clo1.Invoke(arg10);
                return new AngleLog2(clo2);
            }
        }

        /// <summary>
        /// Last link of the position-logging chain: applies the third coordinate to the held
        /// printer.
        /// </summary>
        [Serializable]
        internal class PositionLog3 : FSharpFunc<double, Unit>
        {
            [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
            public FSharpFunc<double, Unit> clo3;

            internal PositionLog3(FSharpFunc<double, Unit> clo3)
            {
                this.clo3 = clo3;
            }

            public override Unit Invoke(double arg30)
            {
                // Copying to a local first gives the same result as calling the field directly.
                var clo3 = this.clo3;
                return clo3.Invoke(arg30);
            }
        }

        /// <summary>
        /// Middle link: applies the second coordinate and wraps the result in PositionLog3.
        /// </summary>
        [Serializable]
        internal class PositionLog2 : FSharpFunc<double, FSharpFunc<double, Unit>>
        {
            [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
            public FSharpFunc<double, FSharpFunc<double, Unit>> clo2;

            internal PositionLog2(FSharpFunc<double, FSharpFunc<double, Unit>> clo2) {
                this.clo2 = clo2;
            }

            public override FSharpFunc<double, Unit> Invoke(double arg20)
            {
                var clo3 = this.clo2.Invoke(arg20);
                return new PositionLog3(clo3);
            }
        }

        /// <summary>
        /// First link of the chain Translate uses for nx, ny and nz: applies the first coordinate
        /// and wraps the result in PositionLog2.
        /// </summary>
        [Serializable]
        internal class PositionLog1 : FSharpFunc<double, FSharpFunc<double, FSharpFunc<double,Unit>>>
        {
            [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
            public FSharpFunc<double, FSharpFunc<double, FSharpFunc<double, Unit>>> clo1;

            internal PositionLog1(FSharpFunc<double, FSharpFunc<double, FSharpFunc<double, Unit>>> clo1)
            {
                this.clo1 = clo1;
            }

            public override FSharpFunc<double, FSharpFunc<double, Unit>> Invoke(double arg10)
            {
                var clo2 = this.clo1.Invoke(arg10);
                return new PositionLog2(clo2);
            }
        }
    }
}
