// Stand-in for Unity's coroutines: Coroutine, YieldInstruction, WaitForSeconds and AsyncOperation.
// A routine may yield null (next frame), WaitForSeconds (scaled time), WWW, AsyncOperation, a Coroutine
// or another IEnumerator (run as a nested coroutine); it resumes in the frame's coroutine phase, after Update.
using System;
using System.Collections;
using System.Collections.Generic;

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
		readonly List<Coroutine> waiters = new List<Coroutine>();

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
			case Coroutine c:
				return !c.done;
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
				Finish();
				return;
			}
			waitFor = routine.Current;
			if (waitFor is WaitForSeconds w)
				resumeTime = Time.time + w.seconds;
			else if (waitFor is IEnumerator nested)
				waitFor = Start(owner, nested);
			if (waitFor is Coroutine c && !c.done)
				c.waiters.Add(this);
		}

		// A routine waiting for this one goes on at once, as in Unity.
		void Finish() {
			done = true;
			foreach (Coroutine w in waiters)
				if (!w.done && w.owner && w.owner.gameObject.activeInHierarchy)
					w.Advance();
		}
	}
}
