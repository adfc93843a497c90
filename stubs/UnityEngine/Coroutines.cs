// Stand-in for Unity's coroutines: Coroutine, YieldInstruction, WaitForSeconds and AsyncOperation.
// A routine may yield null (next frame), WaitForSeconds (scaled time), WWW or AsyncOperation; it resumes
// in the frame's coroutine phase, after Update.
using System;
using System.Collections;

namespace UnityEngine {
	public class YieldInstruction {
	}

	public sealed class WaitForSeconds : YieldInstruction {
		internal readonly float seconds;

		public WaitForSeconds(float seconds) {
			this.seconds = seconds;
		}
	}

	public class AsyncOperation : YieldInstruction {
		public bool isDone { get; internal set; }
		/// <summary>
		/// This stays 0 until the load completes and then becomes 1; Unity holds at 0.9 while
		/// activation is withheld.
		/// </summary>
		public float progress { get; internal set; }
		public bool allowSceneActivation { get; set; } = true;
		internal string sceneName;
	}

	public sealed class Coroutine : YieldInstruction {
		internal MonoBehaviour owner;
		internal IEnumerator routine;
		internal bool done;
		object waitFor;
		float resumeTime;
		int lastFrame;

		internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine) {
			if (!owner.gameObject.activeInHierarchy) {
				Debug.Log("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
				return null;
			}
			Coroutine c = new Coroutine { owner = owner, routine = routine };
			EngineHost.coroutines.Add(c);
			c.Advance();
			return c;
		}

		// Called once per frame in the coroutine phase.
		internal void Tick() {
			if (done || lastFrame == EngineHost.frameCount)
				return;
			if (!owner || !owner.gameObject.activeInHierarchy) {
				done = true;
				return;
			}
			if (Waiting())
				return;
			Advance();
		}

		bool Waiting() {
			switch (waitFor) {
			case WaitForSeconds _:
				return Time.time < resumeTime;
			case WWW www:
				www.Wait();
				return false;
			case AsyncOperation op:
				return !op.isDone;
			// Any other value, a nested Coroutine included, resumes the routine on the next frame
			// here; Unity waits for a yielded Coroutine to finish.
			default:
				return false;
			}
		}

		void Advance() {
			lastFrame = EngineHost.frameCount;
			bool more;
			try {
				more = routine.MoveNext();
			} catch (Exception e) {
				EngineHost.LogException(e);
				more = false;
			}
			if (!more || done) {
				done = true;
				return;
			}
			waitFor = routine.Current;
			if (waitFor is WaitForSeconds w)
				resumeTime = Time.time + w.seconds;
		}
	}
}
