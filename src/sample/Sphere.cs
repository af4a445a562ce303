/*
 * Builds a sphere of radius rad as an indexed triangle mesh and draws it from GL buffers. Init
 * starts from an octahedron of six vertices on the axes and passes it to Sub. It then uploads the
 * returned vertices and indices into a vertex buffer and an element buffer, keeping their names in
 * vi and ei and the index total in count. Draw calls Init while bCreate is false and then draws
 * from those buffers. GetMidValue and Subdivide split one triangle into four, with each new vertex
 * pushed out onto the sphere.
 */
using System;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace sample
{
    public static partial class Shape
    {
        [Serializable]
        public partial class Sphere : ShapeBase
        {
            /// <summary>
            /// Radius: every vertex position that Init and GetMidValue make is scaled by it.
            /// </summary>
            internal float rad;
            internal int lev;

            public override void Draw()
            {
                // Buffers are made on the first Draw, not at construction, so they belong to the
                // GL context current when drawing starts. Init sets bCreate, so later calls go
                // straight to the binds.
                bool flag = this.bCreate;
                if (!flag)
                {
                    this.Init();
                }

                OpenTK.Graphics.OpenGL.GL.BindBuffer(OpenTK.Graphics.OpenGL.BufferTarget.ArrayBuffer, this.vi);
                OpenTK.Graphics.OpenGL.GL.BindBuffer(OpenTK.Graphics.OpenGL.BufferTarget.ElementArrayBuffer, this.ei);
                // With a buffer bound to ArrayBuffer, the zero pointer is an offset into that
                // buffer. Each vertex is read as 2 texture floats, 3 normal floats and 3 position
                // floats.
                OpenTK.Graphics.OpenGL.GL.InterleavedArrays(OpenTK.Graphics.OpenGL.InterleavedArrayFormat.T2fN3fV3f, 0, IntPtr.Zero);
                OpenTK.Graphics.OpenGL.GL.DrawElements(OpenTK.Graphics.OpenGL.BeginMode.Triangles, this.count, OpenTK.Graphics.OpenGL.DrawElementsType.UnsignedInt, IntPtr.Zero);
            }

            public override void Init()
            {
                Sphere sphere = this;
                int size = 6;
                T2N3V3[] array = ArrayModule.Create<T2N3V3>(size, default(T2N3V3));
                // Each axis vertex has its unit axis as normal and that axis times rad as
                // position; with rad 2, the first sits at (2,0,0).
                array[0] = new T2N3V3(new OpenTK.Vector2(0.0f, 0.0f), OpenTK.Vector3.UnitX, OpenTK.Vector3.UnitX * this.rad);
                array[1] = new T2N3V3(new OpenTK.Vector2(0.0f, 0.0f), OpenTK.Vector3.UnitY, OpenTK.Vector3.UnitY * this.rad);
                array[2] = new T2N3V3(new OpenTK.Vector2(0.0f, 0.0f), OpenTK.Vector3.UnitZ, OpenTK.Vector3.UnitZ * this.rad);
                array[3] = new T2N3V3(new OpenTK.Vector2(0.0f, 0.0f), -OpenTK.Vector3.UnitX, -OpenTK.Vector3.UnitX * this.rad);
                array[4] = new T2N3V3(new OpenTK.Vector2(0.0f, 0.0f), -OpenTK.Vector3.UnitY, -OpenTK.Vector3.UnitY * this.rad);
                array[5] = new T2N3V3(new OpenTK.Vector2(0.0f, 0.0f), -OpenTK.Vector3.UnitZ, -OpenTK.Vector3.UnitZ * this.rad);
                // Eight triangles of three indices, one per octahedron face; the first joins +Y,
                // +Z and +X.
                int[] indexValues = new int[] { 1, 2, 0, 0, 2, 4, 0, 4, 5, 5, 1, 0, 1, 3, 2, 4, 2, 3, 4, 3, 5, 1, 5, 3 };
                Tuple<T2N3V3[], int[]> result = sphere.Sub(array, indexValues);
                T2N3V3[] item = result.Item1;
                int[] item2 = result.Item2;
                int num = 0;
                int num2 = 0;
                OpenTK.Graphics.OpenGL.GL.GenBuffers(1, out num);
                OpenTK.Graphics.OpenGL.GL.BindBuffer(OpenTK.Graphics.OpenGL.BufferTarget.ArrayBuffer, num);
                // 32 bytes per vertex is the eight 4-byte floats of the T2fN3fV3f layout that Draw
                // reads. The 4 bytes per index match the UnsignedInt type given to DrawElements.
                OpenTK.Graphics.OpenGL.GL.BufferData(OpenTK.Graphics.OpenGL.BufferTarget.ArrayBuffer,new IntPtr(32 * item.Length),item,OpenTK.Graphics.OpenGL.BufferUsageHint.StaticDraw);
                OpenTK.Graphics.OpenGL.GL.GenBuffers(1, out num2);
                OpenTK.Graphics.OpenGL.GL.BindBuffer(OpenTK.Graphics.OpenGL.BufferTarget.ElementArrayBuffer, num2);
                OpenTK.Graphics.OpenGL.GL.BufferData(OpenTK.Graphics.OpenGL.BufferTarget.ElementArrayBuffer,new IntPtr(4 * item2.Length),item2,OpenTK.Graphics.OpenGL.BufferUsageHint.StaticDraw);
                vi = num;
                ei = num2;
                // count holds indices, not triangles, because DrawElements takes the number of
                // indices.
                count = item2.Length;
                bCreate = true;
            }

            public T2N3V3 GetMidValue(T2N3V3 first, T2N3V3 second)
            {
                // The normalized midpoint of the two positions is the outward direction and so the
                // normal; scaling it by rad lifts the point back onto the sphere. With rad 1, +X
                // and +Y give (0.5,0.5,0), normalized to about (0.707,0.707,0).
                OpenTK.Vector3 nm = OpenTK.Vector3.Normalize(OpenTK.Vector3.Lerp(first.Position, second.Position, 0.5f));
                OpenTK.Vector3 mnm = nm * rad;
                OpenTK.Vector2 tc = OpenTK.Vector2.Normalize(OpenTK.Vector2.Lerp(first.TexCoord, second.TexCoord, 0.5f));
                return new T2N3V3(tc, nm, mnm);
            }

            public Tuple<T2N3V3[], int[]> Subdivide(T2N3V3 v1, T2N3V3 v2, T2N3V3 v3)
            {
                Sphere v = this;
                int size = 6;
                T2N3V3[] array = ArrayModule.Create<T2N3V3>(size, default(T2N3V3));
                array[0] = v1;
                array[1] = v.GetMidValue(v1, v2);
                array[2] = v.GetMidValue(v3, v1);
                array[3] = v2;
                array[4] = v.GetMidValue(v2, v3);
                array[5] = v3;
                // Four triangles: the corners at v1 (0,1,2), v2 (4,1,3) and v3 (2,4,5), plus the
                // middle one (2,1,4) made only of midpoints.
                int[] array_1 = ArrayModule.Create<int>(12, 0);
                array_1[0] = 0;
                array_1[1] = 1;
                array_1[2] = 2;
                array_1[3] = 2;
                array_1[4] = 1;
                array_1[5] = 4;
                array_1[6] = 4;
                array_1[7] = 1;
                array_1[8] = 3;
                array_1[9] = 2;
                array_1[10] = 4;
                array_1[11] = 5;
                return new Tuple<T2N3V3[], int[]>(array, array_1);
            }
        }
    }
}
