// Stand-in, not a working decoder: the plainest members that let StringDecoder.cs compile, in place of the
// string-hiding runtime that is not part of this source. With no embedded table, GetString returns each id as
// its own text before any of these is reached.
using System;
using System.IO;

[Flags]
enum CallerFlags { Reflected = 1, Trusted = 2, Untrusted = 4 }
interface IValueSource<T> : ICancellable, IThreadMarker { new T GetCurrent(); }
abstract class ThreadStateBase<T> : IThreadState
{
	internal int Total;
	internal abstract IValueSource<T> GetEnumerator();
	public ICancellable GetIterator() { return GetEnumerator(); }
}
static class ThreadTokens
{
	/// <summary>
	/// An empty token sequence.
	/// </summary>
	internal sealed class ThreadToken : ThreadStateBase<int>, IValueSource<int>
	{
		internal ThreadToken(int state) { }
		internal override IValueSource<int> GetEnumerator() { return this; }
		public bool MoveNext() { return false; }
		public int GetCurrent() { return Total; }
		object ICancellable.GetCurrent() { return GetCurrent(); }
		public void Reset() { }
		public void Release() { }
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
static partial class StringDecoder
{
	sealed partial class ResourceReader
	{
		internal short ReadInt16() { stream.Read(buffer, 0, 2); return BitConverter.ToInt16(buffer, 0); }
		internal int ReadInt32() { stream.Read(buffer, 0, 4); return BitConverter.ToInt32(buffer, 0); }
		internal byte[] ReadBytes(int count) { byte[] bytes = new byte[count]; stream.Read(bytes, 0, count); return bytes; }
		internal Stream GetStream() { return stream; }
		internal void Close() { stream.Close(); }
	}
}
