/*
 * Holds a 3x3 float matrix used as a 2D homogeneous transform. Rotate, Translate and Scale each
 * overwrite all nine entries with one basic transform. The Multiply methods combine two matrices,
 * or apply a matrix to a point stored in column 0. Results are built first in private scratch
 * arrays and then copied into the main array with CopyFrom, so no operation reads an entry it has
 * already overwritten. Every operation changes this instance, and Clone gives an independent copy.
 */
using System;
using System.Drawing;

namespace NormeVia
{
    public class Matrix3x3
    {
        /// <summary>
        /// Returns the internal row arrays themselves, so writing through Elements changes this
        /// matrix; Rotate, Translate and Scale rely on that.
        /// </summary>
        public float[][] Elements
        {
            get
            {
                return M3x3;
            }
        }
        private float[][] M3x3 = new float[3][];
        /// <summary>
        /// Scratch buffers reused by each call: invertM3x3 holds the adjugate during Invert, and
        /// resultM3x3 holds products before they are copied back.
        /// </summary>
        private float[][] invertM3x3 = new float[3][];
        private float[][] resultM3x3 = new float[3][];

        /// <summary>
        /// Allocates three rows of three floats for each buffer. A new matrix starts as all zeros,
        /// not as the identity, so its determinant is 0.
        /// </summary>
        public Matrix3x3()
        {
            M3x3[0] = new float[3];
            M3x3[1] = new float[3];
            M3x3[2] = new float[3];

            invertM3x3[0] = new float[3];
            invertM3x3[1] = new float[3];
            invertM3x3[2] = new float[3];

            resultM3x3[0] = new float[3];
            resultM3x3[1] = new float[3];
            resultM3x3[2] = new float[3];
        }

        public float Determinant
        {
            get
            {
                // Cofactor expansion along the first row. Example: after Scale(2, 3), only m11 is
                // nonzero, and it equals 2 * (3 * 1 - 0) = 6.
                float m11 = M3x3[0][0] * (M3x3[1][1] * M3x3[2][2] - M3x3[2][1] * M3x3[1][2]);
                float m12 = -M3x3[0][1] * (M3x3[1][0] * M3x3[2][2] - M3x3[1][2] * M3x3[2][0]);
                float m13 = M3x3[0][2] * (M3x3[1][0] * M3x3[2][1] - M3x3[2][0] * M3x3[1][1]);
                
                float result = (m11 + m12 + m13);
                
                return result;
                
            }

        }

        public bool Invertable
        {
            get
            {
                // Only an exactly zero determinant makes this false.
                return (!(Determinant == 0));
            }
        }

        /// <summary>
        /// When the matrix is not invertable, returns without changing anything.
        /// </summary>
        public void Invert()
        {
            if (!Invertable) return;
            
            // Writes the adjugate, with the cofactor of entry (r, c) stored at (c, r). All nine
            // values are read from M3x3 before it changes, which is why they go into invertM3x3
            // rather than being written in place.
            invertM3x3[0][0] = M3x3[1][1] * M3x3[2][2] - M3x3[1][2] * M3x3[2][1];
            invertM3x3[1][0] = -(M3x3[1][0] * M3x3[2][2] - M3x3[1][2] * M3x3[2][0]);
            invertM3x3[2][0] = M3x3[1][0] * M3x3[2][1] - M3x3[2][0] * M3x3[1][1];

            invertM3x3[0][1] = -(M3x3[0][1] * M3x3[2][2] - M3x3[2][1] * M3x3[0][2]);
            invertM3x3[1][1] = M3x3[0][0] * M3x3[2][2] - M3x3[0][2] * M3x3[2][0];
            invertM3x3[2][1] = -(M3x3[0][0] * M3x3[2][1] - M3x3[0][1] * M3x3[2][0]);

            invertM3x3[0][2] = M3x3[0][1] * M3x3[1][2] - M3x3[1][1] * M3x3[0][2];
            invertM3x3[1][2] = -(M3x3[0][0] * M3x3[1][2] - M3x3[0][2] * M3x3[1][0]);
            invertM3x3[2][2] = M3x3[0][0] * M3x3[1][1] - M3x3[0][1] * M3x3[1][0];
            
            float det = Determinant;

            // Dividing the adjugate by the determinant gives the inverse. Example: for
            // Translate(5, 7) the determinant is 1, entry [0][2] is 0*7 - 1*5 = -5 and entry
            // [1][2] is -7, which gives Translate(-5, -7).
            invertM3x3[0][0] = invertM3x3[0][0] / det;
            invertM3x3[0][1] = invertM3x3[0][1] / det;
            invertM3x3[0][2] = invertM3x3[0][2] / det;
            invertM3x3[1][0] = invertM3x3[1][0] / det;
            invertM3x3[1][1] = invertM3x3[1][1] / det;
            invertM3x3[1][2] = invertM3x3[1][2] / det;
            invertM3x3[2][0] = invertM3x3[2][0] / det;
            invertM3x3[2][1] = invertM3x3[2][1] / det;
            invertM3x3[2][2] = invertM3x3[2][2] / det;
            
            this.CopyFrom(invertM3x3);
        }

        /// <summary>
        /// Replaces this with the product this * m and returns this for chaining. The product is
        /// gathered in resultM3x3 first, so passing this itself as m works.
        /// </summary>
        public Matrix3x3 MultiplyTHISxM(Matrix3x3 m)
        {
            for (int i = 0; i < 3; i++)
            {
                for (int j = 0; j < 3; j++)
                {
                    float sum = 0;
                    for (int k = 0; k < 3; k++) sum += (this.Elements[i][k] * m.Elements[k][j]);
                    resultM3x3[i][j] = sum;
                }
            }
            this.CopyFrom(resultM3x3);
            return this;
        }

        /// <summary>
        /// Replaces this with m * this. For column vectors, this is applied first and m second.
        /// </summary>
        public Matrix3x3 MultiplyMxTHIS(Matrix3x3 m)
        {
            for (int i = 0; i < 3; i++)
            {
                for (int j = 0; j < 3; j++)
                {
                    float sum = 0;
                    for (int k = 0; k < 3; k++) sum += (m.Elements[i][k] * this.Elements[k][j]);
                    resultM3x3[i][j] = sum;
                }
            }
            this.CopyFrom(resultM3x3);
            return this;
        }

        /// <summary>
        /// Treats column 0 of this as the point (X, Y, 1) and writes m applied to that point back
        /// into column 0. The stored third component is ignored, and the implicit 1 adds m's third
        /// column. Example: Translate(5, 7) applied to X=2, Y=3 gives (7, 10, 1).
        /// </summary>
        public Matrix3x3 MultiplyMxVector(Matrix3x3 m)
        {
            float X = Elements[0][0];
            float Y = Elements[1][0];
            resultM3x3[0][0] = m.Elements[0][0] * X + m.Elements[0][1] * Y + m.Elements[0][2];
            resultM3x3[1][0] = m.Elements[1][0] * X + m.Elements[1][1] * Y + m.Elements[1][2];
            resultM3x3[2][0] = m.Elements[2][0] * X + m.Elements[2][1] * Y + m.Elements[2][2];
            this.CopyFrom(resultM3x3);
            return this;
        }

        public void CopyFrom(Matrix3x3 m)
        {
            // Copies values one by one, so the source's arrays are not shared.
            for (int i = 0; i < 3; i++) for (int j = 0; j < 3; j++) M3x3[i][j] = m.Elements[i][j];
        }

        public void CopyFrom(float[][] m)
        {
            // Needs at least 3 rows of at least 3 entries; a shorter array throws
            // IndexOutOfRangeException.
            for (int i = 0; i < 3; i++) for (int j = 0; j < 3; j++) M3x3[i][j] = m[i][j];

        }

        public Matrix3x3 Clone()
        {

            // The new instance allocates its own arrays, so later changes to either matrix do not
            // affect the other.
            Matrix3x3 clone = new Matrix3x3();
            clone.CopyFrom(this);
            return clone;

        }
        /// <summary>
        /// Crea la matrice di rotazione
        /// </summary>
        /// <param name="Angle">Angolo di rotazione in radianti</param>
        public void Rotate(float Angle)
        {
            // Counterclockwise for column vectors: with Angle = pi/2, MultiplyMxVector maps (1, 0)
            // to about (0, 1).
            this.Elements[0][0] = (float)Math.Cos((double)Angle);
            this.Elements[0][1] = -(float)Math.Sin((double)Angle);
            this.Elements[0][2] = 0;
            this.Elements[1][0] = (float)Math.Sin((double)Angle);
            this.Elements[1][1] = (float)Math.Cos((double)Angle);
            this.Elements[1][2] = 0;
            this.Elements[2][0] = 0;
            this.Elements[2][1] = 0;
            this.Elements[2][2] = 1;
        }

        public void RotateAt(PointF pt, float Angle)
        {
            
        }

        public void RotateAt(Point pt, float Angle)
        {

        }

        public void RotateAt(float X, float Y, float Angle)
        {

        }

        public void Translate(Point pt)
        {
            Translate((float)pt.X,(float)pt.Y);
        }

        public void Translate(PointF pt)
        {
            Translate(pt.X, pt.Y);
        }

        /// <summary>
        /// Sets a pure translation and discards the previous contents; to combine it with other
        /// transforms, use the Multiply methods.
        /// </summary>
        public void Translate(float X, float Y)
        {
            this.Elements[0][0] = 1;
            this.Elements[0][1] = 0;
            this.Elements[0][2] = X;
            this.Elements[1][0] = 0;
            this.Elements[1][1] = 1;
            this.Elements[1][2] = Y;
            this.Elements[2][0] = 0;
            this.Elements[2][1] = 0;
            this.Elements[2][2] = 1;
        }

        /// <summary>
        /// A scales X and B scales Y. The third row stays (0, 0, 1), so transformed points stay
        /// homogeneous.
        /// </summary>
        public void Scale(float A, float B)
        {
            this.Elements[0][0] = A;
            this.Elements[0][1] = 0;
            this.Elements[0][2] = 0;
            this.Elements[1][0] = 0;
            this.Elements[1][1] = B;
            this.Elements[1][2] = 0;
            this.Elements[2][0] = 0;
            this.Elements[2][1] = 0;
            this.Elements[2][2] = 1;
        }

        public void Scale(PointF scXY)
        {
            this.Scale(scXY.X, scXY.Y);    
        }

        public void Scale(Point scXY)
        {
            this.Scale((float)scXY.X, (float)scXY.Y);

        }
    }
}
