// Stand-in for the game engine (UnityEngine): Random, a seeded xorshift generator like the engine's.
namespace UnityEngine
{
	public static class Random
	{
		static uint s_X, s_Y, s_Z, s_W;

		static Random()
		{
			InitState(System.Environment.TickCount);
		}

		public static void InitState(int seed)
		{
			s_X = (uint)seed;
			s_Y = s_X * 1812433253u + 1u;
			s_Z = s_Y * 1812433253u + 1u;
			s_W = s_Z * 1812433253u + 1u;
		}

		static uint Next()
		{
			uint t = s_X ^ (s_X << 11);
			s_X = s_Y;
			s_Y = s_Z;
			s_Z = s_W;
			s_W = s_W ^ (s_W >> 19) ^ t ^ (t >> 8);
			return s_W;
		}

		// 0 to 1, both included
		public static float value { get { return (Next() & 0x7FFFFF) / (float)0x7FFFFF; } }

		// min and max included
		public static float Range(float min, float max)
		{
			return min + (max - min) * value;
		}

		// min included, max excluded (min when they are equal)
		public static int Range(int min, int max)
		{
			if (min == max) return min;
			if (max < min) return min - (int)(Next() % (uint)(min - max));
			return min + (int)(Next() % (uint)(max - min));
		}
	}
}
