// Stands in for the `Util` noise helper that PerlinShake reads: Noise.GetNoise(x, y, z) is 3D gradient
// (Perlin) noise, smooth and continuous, mapped to [0, 1] (0.5 at integer lattice points).
using System;

namespace Util
{
    public static class Noise
    {
        private static readonly int[] _perm = BuildPermutation(1337);

        public static double GetNoise(double x, double y, double z)
        {
            double value = Perlin(x, y, z);
            value = (value + 1d) * 0.5d;
            if (value < 0d)
            {
                return 0d;
            }
            if (value > 1d)
            {
                return 1d;
            }
            return value;
        }

        // Gradient noise in about [-1, 1].
        public static double Perlin(double x, double y, double z)
        {
            double fx = Math.Floor(x);
            double fy = Math.Floor(y);
            double fz = Math.Floor(z);
            int xi = (int)((long)fx & 255);
            int yi = (int)((long)fy & 255);
            int zi = (int)((long)fz & 255);
            double dx = x - fx;
            double dy = y - fy;
            double dz = z - fz;
            double u = Fade(dx);
            double v = Fade(dy);
            double w = Fade(dz);

            int a = _perm[xi] + yi;
            int aa = _perm[a] + zi;
            int ab = _perm[a + 1] + zi;
            int b = _perm[xi + 1] + yi;
            int ba = _perm[b] + zi;
            int bb = _perm[b + 1] + zi;

            double x1 = Lerp(Gradient(_perm[aa], dx, dy, dz), Gradient(_perm[ba], dx - 1d, dy, dz), u);
            double x2 = Lerp(Gradient(_perm[ab], dx, dy - 1d, dz), Gradient(_perm[bb], dx - 1d, dy - 1d, dz), u);
            double y1 = Lerp(x1, x2, v);
            double x3 = Lerp(Gradient(_perm[aa + 1], dx, dy, dz - 1d), Gradient(_perm[ba + 1], dx - 1d, dy, dz - 1d), u);
            double x4 = Lerp(Gradient(_perm[ab + 1], dx, dy - 1d, dz - 1d), Gradient(_perm[bb + 1], dx - 1d, dy - 1d, dz - 1d), u);
            double y2 = Lerp(x3, x4, v);
            return Lerp(y1, y2, w);
        }

        private static double Fade(double t)
        {
            return t * t * t * (t * (t * 6d - 15d) + 10d);
        }

        private static double Lerp(double a, double b, double t)
        {
            return a + t * (b - a);
        }

        // Dot product with one of the twelve cube-edge directions picked by the hash.
        private static double Gradient(int hash, double x, double y, double z)
        {
            switch (hash % 12)
            {
                case 0: return x + y;
                case 1: return -x + y;
                case 2: return x - y;
                case 3: return -x - y;
                case 4: return x + z;
                case 5: return -x + z;
                case 6: return x - z;
                case 7: return -x - z;
                case 8: return y + z;
                case 9: return -y + z;
                case 10: return y - z;
                default: return -y - z;
            }
        }

        private static int[] BuildPermutation(int seed)
        {
            int[] p = new int[256];
            for (int i = 0; i < 256; i++)
            {
                p[i] = i;
            }
            Random random = new Random(seed);
            for (int i = 255; i > 0; i--)
            {
                int j = random.Next(i + 1);
                int tmp = p[i];
                p[i] = p[j];
                p[j] = tmp;
            }
            int[] doubled = new int[512];
            for (int i = 0; i < 512; i++)
            {
                doubled[i] = p[i & 255];
            }
            return doubled;
        }
    }
}
