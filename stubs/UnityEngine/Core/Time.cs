// Stand-in for UnityEngine (engine core): Time, simulated time advanced by the frame loop (nothing sleeps).
namespace UnityEngine {
	public static class Time {
		internal static double m_Time, m_Unscaled, m_FixedTime, m_LevelLoad;
		internal static float m_Delta, m_UnscaledDelta;
		internal static int m_Frame;
		static float scale = 1f;

		/// <summary>Scaled time; inside FixedUpdate, the fixed time (as in Unity).</summary>
		public static float time { get { return (float)(Engine.inFixedUpdate ? m_FixedTime : m_Time); } }
		public static double timeAsDouble { get { return Engine.inFixedUpdate ? m_FixedTime : m_Time; } }
		public static float deltaTime { get { return Engine.inFixedUpdate ? fixedDeltaTime : m_Delta; } }
		/// <summary>
		/// This stub gives the same value as deltaTime, while Unity smooths it over recent frames.
		/// </summary>
		public static float smoothDeltaTime { get { return deltaTime; } }
		public static float unscaledDeltaTime { get { return m_UnscaledDelta; } }
		public static float unscaledTime { get { return (float)m_Unscaled; } }
		/// <summary>
		/// This is the simulated unscaled clock, not real elapsed time as in Unity.
		/// </summary>
		public static float realtimeSinceStartup { get { return (float)m_Unscaled; } }
		public static double realtimeSinceStartupAsDouble { get { return m_Unscaled; } }
		public static float fixedTime { get { return (float)m_FixedTime; } }
		public static float fixedDeltaTime { get; set; } = 0.02f;
		public static float fixedUnscaledDeltaTime { get { return fixedDeltaTime; } }
		public static float maximumDeltaTime { get; set; } = 0.3333333f;
		public static float timeSinceLevelLoad { get { return (float)(m_Time - m_LevelLoad); } }
		public static int frameCount { get { return m_Frame; } }
		public static float timeScale {
			get { return scale; }
			set { scale = value < 0f ? 0f : value; }
		}

		internal static void NewFrame(float dt) {
			m_Frame++;
			m_UnscaledDelta = dt;
			m_Delta = dt * scale;
			m_Unscaled += dt;
			m_Time += m_Delta;
		}

		internal static void Reset() {
			m_Time = m_Unscaled = m_FixedTime = m_LevelLoad = 0;
			m_Delta = m_UnscaledDelta = 0f;
			m_Frame = 0;
			scale = 1f;
			fixedDeltaTime = 0.02f;
		}
	}
}
