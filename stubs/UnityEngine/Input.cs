// Stand-in for the game engine (UnityEngine): Input with no keyboard, mouse, pad or touch screen (nothing is pressed but what a test presses).
namespace UnityEngine
{
	public enum KeyCode
	{
		None = 0,
		Tab = 9,
		Return = 13,
		Pause = 19,
		Escape = 27,
		A = 97,
		D = 100,
		I = 105,
		J = 106,
		K = 107,
		L = 108,
		O = 111,
		P = 112,
		R = 114,
		S = 115,
		U = 117,
		W = 119,
		Y = 121,
		UpArrow = 273,
		DownArrow = 274,
		RightArrow = 275,
		LeftArrow = 276,
		RightShift = 303,
		LeftShift = 304,
		RightControl = 305,
		LeftControl = 306,
		RightAlt = 307,
		LeftAlt = 308,
		RightCommand = 309,
		LeftCommand = 310,
		Menu = 319,
		JoystickButton0 = 330,
		JoystickButton1 = 331,
		JoystickButton2 = 332,
		JoystickButton3 = 333,
		JoystickButton4 = 334,
		JoystickButton5 = 335,
		JoystickButton6 = 336,
		JoystickButton7 = 337,
		JoystickButton8 = 338,
		JoystickButton9 = 339,
		JoystickButton10 = 340,
		JoystickButton11 = 341,
		JoystickButton12 = 342,
		JoystickButton13 = 343,
		JoystickButton14 = 344,
		JoystickButton15 = 345,
		JoystickButton16 = 346,
		JoystickButton17 = 347,
		JoystickButton18 = 348,
		JoystickButton19 = 349
	}

	public enum TouchPhase
	{
		Began = 0,
		Moved = 1,
		Stationary = 2,
		Ended = 3,
		Canceled = 4
	}

	public struct Touch
	{
		public int fingerId { get; set; }
		public Vector2 position { get; set; }
		public TouchPhase phase { get; set; }
	}

	public static class Input
	{
		public static int touchCount { get { return 0; } }
		public static Touch[] touches { get { return new Touch[0]; } }
		public static Vector3 mousePosition { get { return Vector3.zero; } }
		public static bool anyKeyDown { get { return Time.frameCount == s_PressedFrame; } }

		static KeyCode s_PressedKey;
		static int s_PressedFrame = -1;

		// A key pressed by a test: down during the next frame only.
		public static void PressKey(KeyCode key)
		{
			s_PressedKey = key;
			s_PressedFrame = Time.frameCount + 1;
		}

		// The engine reset (a new process) leaves no key pressed.
		internal static void Reset() { s_PressedFrame = -1; }

		static bool Pressed(KeyCode key) { return key == s_PressedKey && Time.frameCount == s_PressedFrame; }

		public static Touch GetTouch(int index)
		{
			throw new UnityException("Index out of bounds.");
		}

		public static bool GetKey(KeyCode key) { return Pressed(key); }
		/// <summary>
		/// A key pressed through PressKey is seen only by the KeyCode overloads, so a name never
		/// matches it. In Unity the name and KeyCode forms read the same key.
		/// </summary>
		public static bool GetKey(string name) { return false; }
		public static bool GetKeyDown(KeyCode key) { return Pressed(key); }
		public static bool GetKeyDown(string name) { return false; }
		/// <summary>
		/// GetKeyUp never reports a release here, while Unity reports it in the frame a key is let
		/// go.
		/// </summary>
		public static bool GetKeyUp(KeyCode key) { return false; }
		public static bool GetKeyUp(string name) { return false; }
		public static bool GetMouseButton(int button) { return false; }
		public static bool GetMouseButtonDown(int button) { return false; }
		public static float GetAxis(string axisName) { return 0f; }
		public static string[] GetJoystickNames() { return new string[0]; }
	}
}
