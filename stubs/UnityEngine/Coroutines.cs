// Stand-in for the engine's coroutine handle and yield instructions; the frame loop (Engine) steps them.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class YieldInstruction
	{
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner;
		internal IEnumerator root;
		internal string methodName;
		internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		internal object waitFor;
		internal int waitFrame;
		internal float waitUntil;
		internal bool done;

		internal void Stop()
		{
			done = true;
			stack.Clear();
			owner?.coroutines.Remove(this);
		}
	}

	public class WaitForSeconds : YieldInstruction
	{
		internal float seconds;

		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	/// <summary>
	/// Unity derives this from CustomYieldInstruction; here the frame loop reads seconds directly.
	/// </summary>
	public class WaitForSecondsRealtime : YieldInstruction
	{
		internal float seconds;

		public WaitForSecondsRealtime(float time) { seconds = time; }
	}

	public sealed class WaitForEndOfFrame : YieldInstruction
	{
	}

	public class AsyncOperation : YieldInstruction
	{
		public bool isDone { get; private set; }

		internal void Finish() { isDone = true; }
	}
}
