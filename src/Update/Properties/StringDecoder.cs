/*
 * Reads encoded text from an embedded resource and turns each numeric id into a string that is
 * cached for reuse, and most of the other helpers in this file get their literal text through it.
 * On its first load the decoder derives its key from a value worked out by its static constructor,
 * the assembly's public key token, a hash from Fingerprint, and the checks it makes on its caller,
 * so the order of these first calls shapes every offset it reads later. The rest is helper code:
 * value conversions, a log file, file copying that checks a hash, INI access through the platform
 * profile functions, form shortcuts, and the entry point, which shows a message or runs
 * LauncherForm.
 */
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading;
static partial class StringDecoder
{
	/// <summary>
	/// Holds the executing assembly's public key token, or null when it has none. Each payload byte
	/// is xored with the token byte at index&amp;7, rotated left by 3 bits.
	/// </summary>
	static byte[] key; //key
	/// <summary>
	/// Used only when the resource header gives a length of zero; -1 means every entry starts with
	/// its own masked salt length.
	/// </summary>
	static short dataLength; //datalength
	/// <summary>
	/// Null until the first GetString call has opened the resource, which happens under the lock on
	/// cache. It is closed and set back to null once the cache reaches its size limit.
	/// </summary>
	static BinaryReader reader; //Stream
	/// <summary>
	/// The key derived on first load. Later calls reuse it, and it unmasks per-entry salt bytes.
	/// </summary>
	static int magic; //Magic
	/// <summary>
	/// One salt shared by all entries, read once when the resource header gives a nonzero length.
	/// </summary>
	static byte[] data; //data
	/// <summary>
	/// The state value builds up from checks made during first load, and GetString compares its
	/// snapshot with a derived constant. A mismatch changes the output: the key xor, the ASCII path
	/// and the final numeric fallback all depend on it.
	/// </summary>
	static int state; static ConcurrentDictionary<int, string> cache = new ConcurrentDictionary<int, string>();
	/// <summary>
	/// The static constructor sets seed, and first load adds it into the key once and then sets it
	/// to zero. flags gathers the caller classification bits.
	/// </summary>
	static int seed; static CallerFlags flags;
	/// <summary>
	/// Looks at the frame that triggered type initialization and sorts it into one of three cases:
	/// called through RuntimeMethodHandle, a method with no declaring type, or any other caller.
	/// Each case xors a different constant into the value stored in seed, so the caller's kind
	/// changes the key.
	/// </summary>
	[MethodImpl(MethodImplOptions.NoInlining)] static StringDecoder()
	{
		// skip starts at 2 for the StackTrace constructor, and the next line sets it back to 0.
		// That makes frame 0 of the trimmed trace the frame that is read.
		int value; int seedA = 1974810939; int seedB = seedA + -941021857; int skip = 2;
		StackTrace trace = new StackTrace(skip, false); skip -= 2; StackFrame frame = trace.GetFrame(skip); int frameIndex = skip;
		// If the trimmed trace has no frame, frame 1 of a full trace is used.
		if (frame == null) { trace = new StackTrace(); frameIndex = 1; frame = trace.GetFrame(frameIndex); }
		value = -~~-(-~-~~((seedA ^ 1135244754) + seedB)) ^ -~-~~-(-~-~~(seedA + -1255225475 - seedB));
		MethodBase method = frame != null ? frame.GetMethod() : null;
		if (frame != null) value ^= -~-~-~~-~(1183684566 - seedA ^ seedB);
		Type callerType = method != null ? method.DeclaringType : null;
		// A call made through reflection shows RuntimeMethodHandle as the declaring type.
		if (callerType == typeof(RuntimeMethodHandle)) { flags = CallerFlags.Reflected | flags; value ^= -941021050 + seedA - seedB + skip; }
		else if (callerType == null)
		{
			// With no declaring type, IsTrustedCaller decides between the Trusted and Untrusted
			// bits by looking at deeper frames.
			if (IsTrustedCaller(trace, frameIndex)) { value ^= -~-~-~~-~(940997822 - seedA + seedB) - skip; flags = CallerFlags.Trusted | flags; }
			else { value ^= ~-~-(-~-~~-~(-1210840855 ^ seedA ^ seedB)); flags = CallerFlags.Untrusted | flags; }
		}
		else { flags = CallerFlags.Trusted | flags; value ^= ~-~-(-~~-~-~(940997817 - seedA + seedB)) - skip; }
		// seed starts at zero, so after this line it equals value.
		seed = value + seed;
	}
	/// <summary>
	/// Reads the cache without taking a lock first. Only a miss goes to GetString, with caching on.
	/// </summary>
	[MethodImpl(MethodImplOptions.NoInlining)]
	internal static string Decode(int id) { string result; if (cache.TryGetValue(id, out result)) return result; return GetString(id, true); }
	/// <summary>
	/// Loads the resource once, finds the entry for stringId, follows redirects, decrypts, may
	/// decompress, then builds the string and may cache it. Only the reads from the shared reader
	/// happen inside the lock.
	/// </summary>
	[MethodImpl(MethodImplOptions.NoInlining)]
	static string GetString(int stringId, bool cacheResult)
	{
		int seedA = -798074673; int seedB = -192006713 - seedA; int hashKey, charPair;
		byte[] payload; string result;
		// The body returns in every case except a redirect. After a redirect, `continue` tests the
		// loop condition: if the new id is already cached, that value is returned; if not, the
		// body runs again with the new id.
		do
		{
			StringBuilder nameBuilder; int header; int frameIndex; int keyIndex; int byteIndex; int stateCheck; int saltIndex; StackTrace stackTrace; byte[] output; int charIndex; int position;
			StackFrame frame; bool suspicious; byte[] salt; int mixed; byte[] buffer; byte keyByte; char[] marker; System.Collections.Generic.IEnumerator<int> tokens; ushort keyStream; byte[] redirectBytes;
			int outputLength; int expectedState; short saltLength; byte[] saltBytes; byte previous; uint generator;
			int accumulator; int callerFrame; int entryFlags; int currentState; int token; long fingerprint; int mixedSeed;
			Type callerType; char[] asciiChars; byte[] keyBytes; byte cipherByte; short headerLength; byte saltSeed; Assembly executingAssembly; ConcurrentDictionary<int, string> lockTarget;
			MethodBase callerMethod; int bufferLength; Assembly assembly; int tokenTotal;
			Stream resourceStream; bool noCache; int derived; int scaled; AssemblyName assemblyName; bool lockTaken = false;
			// The same dictionary is used as the Monitor target here and in the lock statement
			// further down. lockTaken makes sure the finally block releases only a lock that was
			// actually taken.
			lockTarget = cache;
			try {
				Monitor.Enter(lockTarget, ref lockTaken);
				if (reader == null)
				{
					executingAssembly = Assembly.GetExecutingAssembly(); Assembly sourceAssembly = executingAssembly; assembly = Assembly.GetCallingAssembly(); state |= (-195676235 ^ seedA) - seedB;
					// Builds the resource name from 32-bit values, two UTF-16 characters at a
					// time. Some values supply their low half first and others their high half
					// first.
					nameBuilder = new StringBuilder(); charPair = -867066911 - seedA + seedB; nameBuilder.Append((char)charPair).Append((char)(charPair >> 16)); charPair = -730618832 ^ seedA ^ seedB; nameBuilder.Append((char)charPair).Append((char)(charPair >> 16)); charPair = 345593288 - seedA - seedB; nameBuilder.Append((char)charPair).Append((char)(charPair >> 16)); charPair = -730618825 ^ seedA ^ seedB; nameBuilder.Append((char)(charPair >> 16)).Append((char)charPair); charPair = -867001384 - seedA + seedB; nameBuilder.Append((char)(charPair >> 16)).Append((char)charPair); charPair = seedA + 867083306 ^ seedB; nameBuilder.Append((char)charPair).Append((char)(charPair >> 16));
					resourceStream = sourceAssembly.GetManifestResourceStream(nameBuilder.ToString()); frameIndex = 2; stackTrace = new StackTrace(frameIndex, false); state ^= (-193876239 ^ seedA) - seedB | frameIndex; frameIndex -= 2; frame = stackTrace.GetFrame(frameIndex); callerFrame = frameIndex;
					// If the resource is missing, the decimal text of the id is returned. reader
					// stays null, so the next call tries to load again, and the finally block
					// still releases the lock.
					if (resourceStream == null) return stringId.ToString();
					if (frame == null) { stackTrace = new StackTrace(); callerFrame = 1; frame = stackTrace.GetFrame(callerFrame); }
					callerMethod = frame != null ? frame.GetMethod() : null; state ^= frameIndex + (-192006841 - seedA ^ seedB);
					callerType = callerMethod != null ? callerMethod.DeclaringType : null;
					if (frame == null) state ^= ((seedA ^ -196252316) - seedB);
					// These caller checks repeat the three cases of the static constructor, but
					// here they change state instead of seed.
					suspicious = callerType == typeof(RuntimeMethodHandle); state ^= -192006873 - seedA ^ seedB;
					if (!suspicious) { suspicious = callerType == null; if (suspicious) { if (IsTrustedCaller(stackTrace, callerFrame)) suspicious = false; else state ^= 192225996 + seedA + seedB; } }
					if (suspicious == (stackTrace != null)) state = 32 ^ state; state ^= (seedA ^ -193876335) - seedB | 1 + frameIndex;
					// The first masked Int16 picks the salt layout. Zero means the next Int16
					// becomes dataLength; any other value is the byte count of the shared salt.
					reader = new BinaryReader(resourceStream); headerLength = (short)(reader.ReadInt16() ^ (short)(-~~-~-~-~-~(seedA + 192030065 ^ seedB))); if (headerLength == 0) dataLength = (short)(reader.ReadInt16() ^ (short)(-~~-~-~-~((seedA ^ 193877664) + seedB))); else data = reader.ReadBytes(headerLength);
					// seed is used here and then set to zero, so the static constructor's value
					// affects only this first key.
					assembly = executingAssembly; assemblyName = GetAssemblyName(assembly); key = GetPublicKeyToken(assemblyName); hashKey = seed; seed = 0;
					// Only the low 32 bits of the fingerprint are mixed in.
					hashKey ^= 178978472 - seedA - seedB; fingerprint = Fingerprint.ComputeFingerprint(); hashKey ^= (int)(uint)fingerprint; hashKey ^= seedA + 1544147252 ^ seedB; hashKey ^= 1632995799 - seedA - seedB; accumulator = 0;
					int initialKey = hashKey; mixed = initialKey; tokenTotal = mixed;
					tokens = ((System.Collections.Generic.IEnumerable<int>)new ThreadTokens.ThreadToken(seedA ^ 193887177 | seedB) { Total = tokenTotal }).GetEnumerator();
					try
					{
						while (tokens.MoveNext())
						{
							token = tokens.Current;
							// Example: with mixed=8, accumulator=0 and token=1, mixed becomes
							// 8^(-1<<2) = 8^-4 = -12, and accumulator becomes -12>>3 = -2, because
							// the shift keeps the sign.
							mixed ^= (accumulator - token) << 2; accumulator += (mixed >> 3);
						}
					}
					finally { if (tokens != null) tokens.Dispose(); }
					mixedSeed = mixed;
					// In C# the % operator keeps the sign of the dividend, so scaled can be
					// negative.
					scaled = (mixedSeed * (1404147926 + seedA - seedB)) % ((233383994 ^ seedA) + seedB);
					hashKey ^= (193287413 ^ seedA) + seedB + ~-~-~-(-~~-~(seedA + 1404142323 - seedB));
					derived = (((scaled - (-1716153958 - seedA - seedB)) ^ (seedA + -497838584 ^ seedB))); hashKey ^= -~~-(-~-~~(-409962004 ^ seedA ^ seedB));
					hashKey = derived + hashKey;
					magic = hashKey;
					state = state & -1135707319 - seedA + seedB ^ (seedA ^ -193876045) - seedB;
					if (((int)flags & ~-~-(-~~-(-~~(-1404142651 - seedA + seedB)))) == 0) state = 1404116595 + seedA ^ seedB;
				}
				else hashKey = magic;
				// When state holds this particular value, a fixed three-character string whose
				// middle character is '0' is returned, and nothing is read from the resource.
				if (state == (seedA ^ -196161411) - seedB)
				{
					marker = new char[3] { (char)(seedA + 1404142545 ^ seedB), '0', (char)(-192006625 - seedA - seedB) }; result = new string(marker); return result;
				}
				// The stream offset comes from the id and the key together, so a different key
				// leads to a different position in the resource.
				position = stringId ^ seedA + 1668012830 + seedB ^ hashKey; position ^= 1069242344 - seedA - seedB; reader.BaseStream.Position = position;
				if (data != null) salt = data;
				else { if (dataLength == -1) saltLength = (short)(reader.ReadInt16() ^ (seedA ^ 196187221) + seedB ^ position); else saltLength = dataLength; if (saltLength == 0) salt = null; else { salt = reader.ReadBytes(saltLength); for (saltIndex = 0; saltIndex != salt.Length; saltIndex++) salt[saltIndex] ^= (byte)(magic >> ((3 & saltIndex) << 3)); } }
				header = reader.ReadInt32() ^ position ^ -~-~~-(-~~(seedA + 567901690 ^ seedB)) ^ hashKey;
				// This header value marks a redirect: the entry holds the id of another entry
				// instead of data.
				if (header == (193887177 ^ seedA | seedB)) {
					redirectBytes = reader.ReadBytes(4);
					// The four bytes are assembled in the order [2] low, [0], [3], [1] high, and
					// the result is xored with the negated key-derived value.
					stringId = -705269337 - seedA + seedB ^ hashKey; stringId = (redirectBytes[2] | (redirectBytes[3] << 16) | (redirectBytes[0] << 8) | (redirectBytes[1] << 24)) ^ -stringId;
					continue;
				}
				// state is copied while the lock is still held, so the checks after the lock use
				// one consistent value.
				expectedState = seedA + 1405750447 - seedB; currentState = state; entryFlags = header;
				// The masked header gives the payload length, and entryFlags keeps the full header
				// for the flag tests that follow.
				stateCheck = currentState - 12; header &= (seedA ^ 999193544) + seedB; payload = reader.ReadBytes(header); keyBytes = key;
			}
			finally { if (lockTaken) Monitor.Exit(lockTarget); }
			bool isAscii = (entryFlags & 344864199 - seedA - seedB) != 0;
			bool isCompressed = (entryFlags & (-1817082839 + seedA ^ seedB)) != 0;
			noCache = (entryFlags & (seedA ^ -1953596473) + seedB) != 0;
			byte[] saltCopy = salt; buffer = payload; saltBytes = saltCopy;
			// Salt bytes 0, 1 and 2 seed the keystream, so the salt must have at least three
			// bytes.
			saltSeed = saltBytes[1]; bufferLength = buffer.Length; previous = (byte)(bufferLength + 11 ^ saltSeed + 7);
			generator = (uint)(saltBytes[0] | (saltBytes[2] << 8)) + ((uint)previous << 3); byteIndex = 0; keyStream = 0;
			for (; byteIndex < bufferLength; byteIndex++)
			{
				// The generator advances once for every two bytes. The high 16 bits of its result
				// provide two stream bytes, low byte first.
				if ((byteIndex & 1) == 0) { generator = (generator * (uint)(1403930166 + seedA ^ seedB)) + (uint)(-1401611622 - seedA + seedB); keyStream = (ushort)(generator >> 16); }
				byte streamByte = (byte)keyStream; keyStream >>= 8;
				// Chaining uses the previous ciphertext byte, not the decoded one, so each byte
				// depends only on input that has already been read.
				cipherByte = buffer[byteIndex]; buffer[byteIndex] = (byte)(saltSeed ^ cipherByte ^ (byte)(previous + 3) ^ streamByte); previous = cipherByte;
			}
			payload = buffer;
			// When a key token is present and the state matches, each byte is xored with a rotated
			// token byte; for example, 0x81 rotated left by 3 gives 0x0C. When a key is present
			// but the state does not match, this step is skipped.
			if (keyBytes != null != !(expectedState == currentState)) { for (keyIndex = 0; keyIndex < header; keyIndex++) { keyByte = keyBytes[7 & keyIndex]; keyByte = (byte)((keyByte << 3) | (keyByte >> 5)); payload[keyIndex] = (byte)(payload[keyIndex] ^ keyByte); } }
			if (!isCompressed) { outputLength = header; output = payload; }
			else { outputLength = (payload[2] | payload[0] << 16) | (payload[3] << 8) | (payload[1] << 24); output = new byte[outputLength]; Decompress(payload, 4, output); }
			// stateCheck is currentState minus 12, so the ASCII path is taken only when
			// currentState equals expectedState. On that path each byte becomes one char;
			// otherwise the bytes are read as UTF-16LE.
			if (isAscii && stateCheck == (expectedState - 12))
			{
				asciiChars = new char[outputLength]; for (charIndex = 0; charIndex < outputLength; charIndex++)
				asciiChars[charIndex] = (char)output[charIndex]; result = new string(asciiChars);
			}
			else result = Encoding.Unicode.GetString(output, 0, output.Length);
			stateCheck += (1404142520 + seedA ^ seedB) + (3 & stateCheck) << 5;
			// Both sides apply the same formula, so matching states always pass this test. If the
			// test fails, the decoded text is replaced by a derived number formatted with a
			// one-character format string.
			if (stateCheck != (expectedState - 12) + ((-193886792 ^ seedA) - seedB + (expectedState - 12 & 3) << 5))
			{
				int numeric = stringId + header ^ (-192942257 - seedA ^ seedB) ^ stateCheck & (-193873206 ^ seedA) - seedB; nameBuilder = new StringBuilder(); charPair = 192006801 + seedA + seedB; nameBuilder.Append((char)(byte)charPair); result = numeric.ToString(nameBuilder.ToString());
			}
			// The cache key is the final id, so a redirected original id is not cached and goes
			// through the redirect again on its next lookup. Interning lets equal strings share
			// one instance.
			if (!noCache & cacheResult)
			{
				result = string.Intern(result); cache[stringId] = result;
				// Once the cache holds this many entries, the resource is closed and the shared
				// salt and key are dropped, under the same lock used when loading.
				if (cache.Count == (-192006779 - seedA ^ seedB)) { lock (cache) { reader.Close(); reader = null; data = null; key = null; } }
			}
			return result;
		}
		while (!cache.TryGetValue(stringId, out result));
		return result;
	}
	/// <summary>
	/// GetName can throw in some hosting contexts; in that case the name is parsed from FullName
	/// instead.
	/// </summary>
	static AssemblyName GetAssemblyName(Assembly assembly) { try { return assembly.GetName(); } catch { return new AssemblyName(assembly.FullName); } }
	/// <summary>
	/// An empty token is turned into null, so callers only need to test for null.
	/// </summary>
	static byte[] GetPublicKeyToken(AssemblyName name) { byte[] token = name.GetPublicKeyToken(); if (token != null) if (token.Length == 0) token = null; return token; }
	[MethodImpl(MethodImplOptions.NoInlining)]
	static bool IsTrustedCaller(StackTrace trace, int index)
	{
		StackFrame frame = trace.GetFrame(index = index + 1); Assembly assembly = frame != null ? frame.GetMethod()?.DeclaringType?.Assembly : null;
		if (assembly != null) { AssemblyName name = GetAssemblyName(assembly); byte[] token = GetPublicKeyToken(name); if (token != null && token.Length == 8 && token[0] == 183 && token[7] == 137) return true; }
		while ((frame = trace.GetFrame(index = index + 1)) != null) { assembly = frame.GetMethod()?.DeclaringType?.Assembly; if (assembly != null && assembly == typeof(StringDecoder).Assembly) return true; }
		return false;
	}
	/// <summary>
	/// Each control byte covers the next eight items. A set bit means a two-byte back-reference:
	/// count=(b0&gt;&gt;2)+3, giving 3 to 66, and distance is the low 10 bits of b0b1. For example,
	/// 0x09,0x05 copies 5 bytes from 261 back, one byte at a time, so overlapping runs repeat. A
	/// distance larger than what has been written stops the output early.
	/// </summary>
	static void Decompress(byte[] source, int offset, byte[] target) { int written = 0; int mask, copyFrom; int control = 0; mask = 128; int length = target.Length; while (written < length) { if ((mask <<= 1) == 256) { mask = 1; control = source[offset++]; } if ((control & mask) != 0) { int count = (source[offset] >> 2) + 3; int distance = ((source[offset] << 8) | source[offset + 1]) & 1023; offset += 2; copyFrom = written - distance; if (copyFrom < 0) return; while ((count = count - 1) >= 0 && written < length) target[written++] = target[copyFrom++]; } else target[written++] = source[offset++]; } }
}
public static class Conversions
{
	/// <summary>
	/// A failed parse leaves result at its default, so invalid or null text gives 0.
	/// </summary>
	public static int ParseInt(this string value)
	{ int result; int.TryParse(value, out result); return result; }
	public static float ParseFloat(this string value)
	{ float result; float.TryParse(value, out result); return result; }
	public static decimal ParseDecimal(this string value)
	{ decimal result; decimal.TryParse(value, out result); return result; }
	public static bool ParseBool(this string value)
	{ bool result; bool.TryParse(value, out result); return result; }
	public static bool IsInt(this string value)
	{ int result; return int.TryParse(value, out result); }
	public static bool IsDouble(this string value)
	{ double result; return double.TryParse(value, out result); }
	/// <summary>
	/// Tries double first, then decimal.
	/// </summary>
	public static bool IsNumeric(this string value)
	{ bool result = false; double number; if (double.TryParse(value, out number)) result = true; else { decimal amount; if (decimal.TryParse(value, out amount)) result = true; } return result; }
	public static bool IsEmptyString(this string value)
	{ return string.IsNullOrEmpty(value); }
	public static bool IsBlankString(this string value)
	{ return string.IsNullOrWhiteSpace(value); }
	/// <summary>
	/// Returns the non-empty text between each open and the next close. A repeated open moves the
	/// start, so "[x[y]" gives "y", and "[]" is skipped because its inner length is 0.
	/// </summary>
	public static string[] SplitBetween(this string value, char open, char close)
	{ int start = -1; System.Collections.Generic.List<string> parts = new System.Collections.Generic.List<string>(); if (!string.IsNullOrEmpty(value)) { for (int i = 0; i < value.Length; i++) { if (value[i] == open) start = i; else if (value[i] == close && start > -1 && i - start - 1 > 0) { string part = value.Substring(start + 1, i - start - 1); parts.Add(part); start = -1; } } } return parts.ToArray(); }
	public static bool IsNull(this object value)
	{ return value == null; }
	/// <summary>
	/// Tries Convert first; if that throws, it parses the value's ToString text. A null value gives
	/// 0.
	/// </summary>
	public static int ToInt(this object value)
	{ int result; try { result = System.Convert.ToInt32(value); } catch { int.TryParse(value?.ToString(), out result); } return result; }
	public static float ToFloat(this object value)
	{ float result; try { result = System.Convert.ToSingle(value); } catch { float.TryParse(value?.ToString(), out result); } return result; }
	public static double ToDouble(this object value)
	{ double result; try { result = System.Convert.ToDouble(value); } catch { double.TryParse(value?.ToString(), out result); } return result; }
	public static decimal ToDecimal(this object value)
	{ decimal result; try { result = System.Convert.ToDecimal(value); } catch { decimal.TryParse(value?.ToString(), out result); } return result; }
	public static bool ToBool(this object value)
	{ bool result; try { result = System.Convert.ToBoolean(value); } catch { bool.TryParse(value?.ToString(), out result); } return result; }
	/// <summary>
	/// Parses base-16 text, and any failure gives 0.
	/// </summary>
	public static byte ParseHexByte(this string value)
	{ byte result = 0; try { result = System.Convert.ToByte(value, 16); } catch { } return result; }
	/// <summary>
	/// Text containing the decoded separator is split on spaces and each part is parsed. Otherwise
	/// odd-length text gets a decoded prefix and is read in pairs, so "A1FF" gives 0xA1, 0xFF.
	/// </summary>
	public static byte[] ParseHexBytes(this string value)
	{ value = value.Trim(); byte[] result = new byte[0]; if (string.IsNullOrEmpty(value)) return result; if (value.Contains(StringDecoder.Decode(1986875275))) { result = value.Split(new char[] { ' ' }, System.StringSplitOptions.RemoveEmptyEntries).Select(part => ParseHexByte(part)).ToArray(); } else { if (value.Length % 2 != 0) value = (StringDecoder.Decode(1986875283) + value); result = new byte[value.Length / 2]; for (int i = 0; i < result.Length; i++) result[i] = ParseHexByte(value.Substring(i * 2, 2)); } return result; }
}
public static class ErrorReporter
{
	/// <summary>
	/// Serializes writers within this process so that appended lines do not interleave.
	/// </summary>
	static readonly object syncRoot;
	static readonly string logPath;
	/// <summary>
	/// The first use of the class empties the log file, so each run starts a new log.
	/// </summary>
	static ErrorReporter()
	{ syncRoot = new object(); logPath = System.IO.Path.GetFullPath(StringDecoder.Decode(1986875330)); System.IO.File.WriteAllText(logPath, string.Empty); }
	public static void WriteLog(string message)
	{
		lock (syncRoot)
		{
			// The decoded pattern takes the current time as {0} and the message as {1}. Any write
			// failure is ignored.
			try { System.IO.File.AppendAllText(logPath, string.Format(StringDecoder.Decode(1986874848), DateTime.Now, message)); } catch { }
		}
	}
}
public static class FileUtil
{
	/// <summary>
	/// 检查是不是目录
	/// </summary>
	public static bool IsBlankDirectory(string path)
	{
		// True only for a path that is not blank and names an existing directory.
		return !string.IsNullOrWhiteSpace(path) && Directory.Exists(path);
	}
	public static bool CopyIfHashMatches(string sourcePath, string targetPath, string md5)
	{
		// File.Copy here does not overwrite, so an existing target throws. The copy is made before
		// the hash is compared, so a copy that fails the comparison stays in place.
		bool copied = false; if (System.IO.File.Exists(sourcePath) && !string.IsNullOrWhiteSpace(md5)) { System.IO.File.Copy(sourcePath, targetPath); if (ComputeHash(targetPath) == md5) copied = true; } return copied;
	}
	public static string ComputeHash(string path)
	{
		// The file's MD5 is put on both sides of a decoded separator, and the result is hashed
		// again as text. A blank first hash is returned unchanged.
		string hash = Md5Helper.ComputeFileMd5(path); if (!string.IsNullOrWhiteSpace(hash)) hash = Md5Helper.ComputeTextMd5(hash + StringDecoder.Decode(1986874049) + hash, null); return hash;
	}
}
public sealed class FileEntry
{
	#region Properties
	/// <summary>
	/// Holds the digest in the same string form that ComputeHash returns.
	/// </summary>
	private string md5;
	private string sourcePath;
	private string targetPath;
	public string MD5 { get { return md5; } set { md5 = value; } }
	public string SourcePath { get { return sourcePath; } set { sourcePath = value; } }
	public string TargetPath { get { return targetPath; } set { targetPath = value; } }
	#endregion
}
public sealed class IniFile
{
	private string path;
	private Encoding encoding;
	/// <summary>
	/// Sizes the buffer that receives read results; SetBufferSize ignores any value of 256 or less.
	/// </summary>
	private int bufferSize = 10240;
	[System.Runtime.InteropServices.DllImport("kernel32.dll", EntryPoint = "WritePrivateProfileString", CharSet = System.Runtime.InteropServices.CharSet.Ansi, CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall, ExactSpelling = false, PreserveSig = true)]
	static extern long WritePrivateProfileString(byte[] section, byte[] key, byte[] value, string filePath);
	[System.Runtime.InteropServices.DllImport("kernel32.dll", EntryPoint = "GetPrivateProfileString", CharSet = System.Runtime.InteropServices.CharSet.Ansi, CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall, ExactSpelling = false, PreserveSig = true)]
	static extern int GetPrivateProfileString(byte[] section, byte[] key, byte[] defaultValue, byte[] buffer, int size, string filePath);
	public IniFile(string filePath, Encoding fileEncoding = null, int size = 10240)
	{ path = Path.GetFullPath(filePath); encoding = fileEncoding ?? Encoding.UTF8; this.SetBufferSize(size); }
	/// <summary>
	/// 读写返回数据的容器大小
	/// </summary>
	public int GetBufferSize()
	{ return bufferSize; }
	/// <summary>
	/// 读写返回数据的容器大小
	/// </summary>
	public void SetBufferSize(int size)
	{ if (size > 256) bufferSize = size; }
	/// <summary>
	/// 读取的值，将返回指定节中指定键对应的值
	/// </summary>
	public string ReadValue(string section, string key, string defaultValue)
	{
		// Strings are passed as encoded, zero-terminated bytes, so the file's text goes through
		// unchanged. The returned count excludes the terminator, and only that many bytes are
		// decoded. An empty path gives the default.
		string value = defaultValue ?? string.Empty; if (!string.IsNullOrEmpty(path)) { byte[] buffer = new byte[bufferSize]; int length = GetPrivateProfileString(this.ToBytes(section), this.ToBytes(key), this.ToBytes(defaultValue), buffer, bufferSize, path); value = encoding.GetString(buffer, 0, length).Trim(); } return value;
	}
	/// <summary>
	/// The profile function returns zero on failure, so false means the write did not happen.
	/// </summary>
	public bool WriteValue(string section, string key, string value)
	{ return WritePrivateProfileString(this.ToBytes(section), this.ToBytes(key), this.ToBytes(value), path) != 0; }
	/// <summary>
	/// The profile functions read each string up to a zero byte, so one is appended. A null string
	/// stays a null pointer: a null value deletes the key, a null default reads as empty.
	/// </summary>
	byte[] ToBytes(string text)
	{ return text == null ? null : encoding.GetBytes(text + "\0"); }
}
/// <summary>
/// 窗体相关扩展
/// </summary>
public static class FormExtensions
{
	/// <summary>
	/// 自动响应Esc快捷键
	/// </summary>
	public static void EnableEscapeClose(this System.Windows.Forms.Form form)
	{
		// Removing the handler before adding it keeps repeated calls from subscribing twice.
		// KeyPreview lets the form see keys before the focused control does.
		if (form == null) return; form.KeyPreview = true; form.KeyDown -= CloseOnEscape; form.KeyDown += CloseOnEscape;
	}
	/// <summary>
	/// 关闭其他窗体
	/// </summary>
	public static void CloseOtherForms(this System.Windows.Forms.Form form)
	{ if (form == null) return; foreach (System.Windows.Forms.Form other in System.Windows.Forms.Application.OpenForms.Cast<System.Windows.Forms.Form>().ToList()) { if (other != form) other.Close(); } }
	/// <summary>
	/// 定时关闭
	/// </summary>
	public static void InvokeSafely(this System.Windows.Forms.Form form, int interval)
	{
		// The timer is created inside Invoke, on the form's UI thread, so Tick fires there and the
		// form closes once after interval milliseconds. Invoke needs the form's handle to exist.
		if (form == null) return; form.Invoke(new Action(() => { System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer(); timer.Interval = interval; timer.Tick += (sender, e) => { timer?.Stop(); form?.Close(); }; timer.Start(); }));
	}
	private static void CloseOnEscape(object sender, System.Windows.Forms.KeyEventArgs e)
	{
		// Any key other than Escape is ignored.
		System.Windows.Forms.Form form = sender as System.Windows.Forms.Form; if (e.KeyCode == System.Windows.Forms.Keys.Escape) form?.Close();
	}
}
static class Program
{
	/// <summary>
	/// Visual styles are set before any window exists. A second instance shows a decoded message
	/// with 5000 as its last argument and exits, and the resolver is registered before LauncherForm
	/// is constructed.
	/// </summary>
	[STAThread]
	static void Main(string[] args)
	{ System.Windows.Forms.Application.EnableVisualStyles(); System.Windows.Forms.Application.SetCompatibleTextRenderingDefault(false); if (ProcessHelper.IsAlreadyRunning()) { TimedMessageBox.ShowMessage(StringDecoder.Decode(1986874829), StringDecoder.Decode(1986874656), System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Asterisk, System.Windows.Forms.MessageBoxDefaultButton.Button1, 5000); return; } AssemblyResolver.RegisterAssemblyResolver(); System.Windows.Forms.Application.Run(new LauncherForm(args)); }
}
internal static partial class Fingerprint
{
	private sealed partial class FingerprintCache
	{ private int lowPart; private int highPart; internal FingerprintCache() { SetValue(0L); } }
	/// <summary>
	/// A stored value of zero means the fingerprint has not been computed yet.
	/// </summary>
	static FingerprintCache cache = new FingerprintCache();
	[MethodImpl(MethodImplOptions.NoInlining)]
	internal static long ComputeFingerprint()
	{
		// Callers from another assembly, or ones that fail the stack check, get 0, which leaves
		// the decoder's key without this input.
		if (Assembly.GetCallingAssembly() != typeof(Fingerprint).Assembly || !IsTrustedCall()) return 0;
		lock (cache)
		{
			long value = cache.GetValue();
			if (value == 0)
			{
				// Hashes the token, the UTF-16 name, and the bytes of the type's metadata token
				// interleaved with those of the marker value. Each byte is cleared as it is
				// consumed, and the result is mixed, xored with a constant and stored.
				Assembly assembly = Assembly.GetExecutingAssembly(); System.Collections.Generic.List<byte> bytes = new System.Collections.Generic.List<byte>(); AssemblyName assemblyName; try { assemblyName = assembly.GetName(); } catch { assemblyName = new AssemblyName(assembly.FullName); } byte[] token = assemblyName.GetPublicKeyToken(); if (token != null) if (token.Length == 0) token = null; if (token != null) bytes.AddRange(token); bytes.AddRange(System.Text.Encoding.Unicode.GetBytes(assemblyName.Name)); int typeToken = GetMetadataToken(typeof(Fingerprint)); int markerValue = SystemMarker.Resolve(); bytes.Add((byte)(typeToken >> 16)); bytes.Add((byte)markerValue); bytes.Add((byte)typeToken); bytes.Add((byte)(markerValue >> 16)); bytes.Add((byte)(typeToken >> 24)); bytes.Add((byte)(markerValue >> 24)); bytes.Add((byte)(typeToken >> 8)); bytes.Add((byte)(markerValue >> 8)); int count = bytes.Count; ulong hash = 0UL; for (int i = 0; i != count; i++) { hash += bytes[i]; hash += hash << 20; hash ^= hash >> 12; bytes[i] = 0; } hash += hash << 6; hash ^= hash >> 22; hash += hash << 30; value = unchecked((long)hash); value = value ^ 6478227710104003781L; cache.SetValue(value);
			}
			return value;
		}
	}
	[MethodImpl(MethodImplOptions.NoInlining)]
	private static bool IsTrustedCall() { if (!IsCalledFromAssembly()) return false; return true; }
	[MethodImpl(MethodImplOptions.NoInlining)]
	private static bool IsCalledFromAssembly() { StackTrace trace = new StackTrace(); StackFrame frame = trace.GetFrame(3); MethodBase method = frame == null ? null : frame.GetMethod(); Type type = method == null ? null : method.DeclaringType; if (type == typeof(RuntimeMethodHandle)) return false; if (type == null) return false; if (type.Assembly != typeof(Fingerprint).Assembly) return false; return true; }
	private static int GetMetadataToken(System.Type type) { return type.MetadataToken; }
	/// <summary>
	/// Combines the metadata tokens of several marker types with a seed through MarkerMath, so the
	/// result depends on how the types are laid out in the assembly.
	/// </summary>
	sealed class MarkerResolver { public MarkerResolver() { } [MethodImpl(MethodImplOptions.NoInlining)] internal static int ResolveMarkerValue() { return MarkerMath.Combine(GetMetadataToken(typeof(MarkerResolver)), MarkerMath.Fold(MarkerMath.Mix(GetMetadataToken(typeof(StaticMarker)), GetMetadataToken(typeof(SystemMarker))), MarkerMath.Fold(GetMetadataToken(typeof(AssemblyMarker)) ^ ~unchecked(-~-(-~~-~448121616)), StaticMarker.GetSeed()))); } }
	sealed partial class SystemMarker { public SystemMarker() { } }
	sealed class UnusedMarker { public UnusedMarker() { } }
	/// <summary>
	/// Its metadata token is one input to ResolveMarkerValue.
	/// </summary>
	sealed class AssemblyMarker { public AssemblyMarker() { } }
	sealed class ReservedMarker { public ReservedMarker() { } }
	sealed partial class StaticMarker { public StaticMarker() { } }
}
namespace Update.Properties
{
	/// <summary>
	/// The default instance is wrapped by Synchronized, so every caller of GetInstance shares one
	/// thread-safe object.
	/// </summary>
	[global::System.CodeDom.Compiler.GeneratedCodeAttribute( "Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "11.0.0.0")]
	internal sealed class Settings : global::System.Configuration.ApplicationSettingsBase
	{ public Settings() { } static Settings defaultInstance = (global::Update.Properties.Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())); public static Settings GetInstance() { return defaultInstance; } }
}
