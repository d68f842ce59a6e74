// Stand-in, not a working decoder: the plainest members that let StringDecoder.cs compile, in place of the
// string-hiding runtime that is not part of this source. With no embedded table, StringDecoder returns each id as
// its own text before any of these is reached.
using System;
using System.Collections;
using System.Collections.Generic;

[Flags]
enum CallerFlags { Reflected = 1, Trusted = 2, Untrusted = 4 }
static class ThreadTokens
{
	/// <summary>
	/// An empty token sequence.
	/// </summary>
	internal sealed class ThreadToken : IEnumerable<int>, IEnumerator<int>
	{
		internal int Total;
		internal ThreadToken(int state) { }
		IEnumerator<int> IEnumerable<int>.GetEnumerator() { return this; }
		IEnumerator IEnumerable.GetEnumerator() { return this; }
		public bool MoveNext() { return false; }
		public int Current { get { return Total; } }
		object IEnumerator.Current { get { return Current; } }
		public void Reset() { }
		public void Dispose() { }
	}
}
static class MarkerMath
{
	internal static int Combine(int first, int second) { return first ^ second; }
	internal static int Fold(int first, int second) { return first + second; }
	internal static int Mix(int first, int second) { return first * second; }
}
internal static partial class Fingerprint
{
	private sealed partial class FingerprintCache
	{
		internal long GetValue() { return ((long)highPart << 32) | (uint)lowPart; }
		internal void SetValue(long value) { lowPart = (int)value; highPart = (int)(value >> 32); }
	}
	sealed partial class SystemMarker { internal static int Resolve() { return MarkerResolver.ResolveMarkerValue(); } }
	sealed partial class StaticMarker { internal static int GetSeed() { return 0; } }
}
