/*
 * Tests Module by calling its static members directly, resetting the fields each test reads first.
 * Two tests instead start the built program and feed keys to its standard input. The wave tests
 * write small RIFF files to the temp folder through Wav and Fmt, then open and read them with the
 * CWaveSoundRead functions.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;
using Xunit;

// One class: the tests share Module's static fields.
public unsafe class ModuleTests
{
	const uint WM_KEYDOWN = 0x0100;
	const uint VK_TAB = 0x09;
	/// <summary>
	/// The HRESULT E_FAIL as a signed int, the type ReadMMIO returns.
	/// </summary>
	const int E_FAIL = unchecked((int)0x80004005);

	// Runs the built program with the given keys on its standard input; returns its exit code.
	static int Run(string keys, bool closeInput)
	{
		var start = new ProcessStartInfo("dotnet", "Module.dll") { WorkingDirectory = AppContext.BaseDirectory, RedirectStandardInput = true };
		using var p = Process.Start(start)!;
		p.StandardInput.Write(keys);
		p.StandardInput.Flush();
		// Closing standard input gives the program end of file, which ClosingTheWindowQuits
		// depends on.
		if (closeInput) p.StandardInput.Close();
		// A hung program is killed and reported as -1, which fails the exit-code check instead of
		// blocking the test run.
		if (!p.WaitForExit(30000)) { p.Kill(); return -1; }
		return p.ExitCode;
	}

	[Fact]
	public void StartRunsUntilEscape() => Assert.Equal(0, Run("\tA\t\x1b", false));

	[Fact]
	public void ClosingTheWindowQuits() => Assert.Equal(0, Run("x", true));

	[Fact]
	public void TabPausesAndResumes()
	{
		Module.pause = 0;
		// StartTime starts at 0 so the paused time can be read straight from it afterwards.
		Module.StartTime = 0;
		Assert.Equal(0, Module.WndFunc(null, WM_KEYDOWN, VK_TAB, 0));
		Assert.Equal(1, Module.pause);
		// The first Tab pauses and records the pause start in gv, within 50 ms of now.
		Assert.InRange(Module.timeGetTime() - Module.gv, 0u, 50u);
		Module.WndFunc(null, WM_KEYDOWN, 'A', 0);
		Assert.Equal(1, Module.pause);
		Thread.Sleep(200);
		Module.WndFunc(null, WM_KEYDOWN, VK_TAB, 0);
		Assert.Equal(0, Module.pause);
		// Resuming after about 200 ms paused adds that time to StartTime, so from 0 it lands
		// between 200 and 400.
		Assert.InRange(Module.StartTime, 200u, 400u);
	}

	[Fact]
	public void HitNeedsOverlap()
	{
		Assert.Equal(1, Module.Hit(0, 0, 10, 10, 5, 5, 10, 10));
		// Boxes that only touch at an edge, x 0..10 against 10..20, do not count as a hit.
		Assert.Equal(0, Module.Hit(0, 0, 10, 10, 10, 0, 10, 10));
		Assert.Equal(0, Module.Hit(0, 0, 10, 10, 0, 10, 10, 10));
		Assert.Equal(0, Module.Hit(0, 0, 10, 10, 50, 50, 10, 10));
	}

	[Fact]
	public void SlowCheckCountsCallsOfTheLastSecond()
	{
		Module.gr = Module.timeGetTime();
		Module.SlowCnt = 0;
		Module.hc = 0;
		for (int i = 0; i < 5; i++) Assert.Equal(0, Module.SlowCheck());
		Thread.Sleep(1100);
		// Five calls within the first second return 0; the next call, over a second after gr,
		// returns 6, and the call after that also returns 6.
		Assert.Equal(6, Module.SlowCheck());
		Assert.Equal(6, Module.SlowCheck());
	}

	[Fact]
	public void HPDamageAddsUpHeavyDamage()
	{
		Module.HP = 100; Module.HeavyTime = 0; Module.HDamage = 7; Module.HeavyViewTime = 0;
		Module.HPDamage(10);
		Assert.Equal((90, 5, 10), (Module.HP, Module.HeavyTime, Module.HDamage));
		Module.HPDamage(10);
		// From HP 100 and HDamage 7, a hit of 10 gives HP 90, HeavyTime 5 and HDamage 10; a second
		// hit of 10 gives HP 80, HDamage 20 and HeavyViewTime 0.
		Assert.Equal((80, 20, 0), (Module.HP, Module.HDamage, Module.HeavyViewTime));
		Module.HP = 45;
		Module.HPDamage(1);
		// At HP 45 a hit of 1 brings HDamage to 21 and HeavyViewTime to 60.
		Assert.Equal((44, 21, 60), (Module.HP, Module.HDamage, Module.HeavyViewTime));
	}

	[Fact]
	public void GetParamCopiesOneField()
	{
		sbyte* scr = (sbyte*)Marshal.StringToHGlobalAnsi("ab,,c");
		sbyte* param = stackalloc sbyte[8];
		int now = 0;
		// From index 0 in "ab,,c", the field "ab" is copied and now stops on the comma at index 2.
		Module.GetParam(scr, &now, param);
		Assert.Equal(("ab", 2), (new string(param), now));
		// Stepping past that comma leaves now on the next comma, so the field is empty and now
		// stays at 3.
		now++;
		Module.GetParam(scr, &now, param);
		Assert.Equal(("", 3), (new string(param), now));
		Marshal.FreeHGlobal((IntPtr)scr);
	}

	[Fact]
	public void MathGivesTheCLibrarysResults()
	{
		Assert.Equal(5, Module.abs(-5));
		Assert.Equal(7, Module.abs(7));
		// Each function must match Math's double result rounded to float.
		Assert.Equal((float)Math.Sqrt(2), Module.sqrt(2f));
		Assert.Equal((float)Math.Sqrt(3), Module.sqrtf(3f));
		Assert.Equal((float)Math.Atan2(1, -1), Module.atan2(1f, -1f));
		Assert.Equal((float)Math.Atan2(-2, 3), Module.atan2f(-2f, 3f));
	}

	[Fact]
	public void GCheckFallsToGround()
	{
		int x = 100, y = 0;
		Array.Clear(Module.Map);
		// Cell (3, 5) covers pixels 96..127 across and 160..191 down; x = 100 falls in that
		// column.
		Module.Map[3, 5] = 1;
		Assert.Equal(1, Module.GCheck(&x, &y));
		Assert.Equal((140, 1), (y, Module.Res));
		x = 400; y = 0;
		Assert.Equal(0, Module.GCheck(&x, &y));
		// At x = 400, cell column 12, there is no solid cell: GCheck returns 0, y ends at 326 and
		// Res is 0.
		Assert.Equal((326, 0), (y, Module.Res));
	}

	[Fact]
	public void CheckJoinsTheFlagsOfTheCellsItCovers()
	{
		Array.Clear(Module.Map);
		Module.Map[0, 0] = 1;
		Module.Map[1, 0] = 2;
		// Pixels 16..47 span cells 0 and 1, so the flags join as 1 | 2 = 3; x = 32 with width 31
		// stays in cell 1 and gives 2.
		Assert.Equal(3, Module.Check(16, 0, 0, 0, 31, 0));
		Assert.Equal(2, Module.Check(32, 0, 0, 0, 31, 31));
		// -100 >> 5 is -4, so cells -4..0 are scanned; only cell 0 is on the map, giving 1.
		Assert.Equal(1, Module.Check(-100, -100, 0, 0, 100, 100));
	}

	// A RIFF WAVE file with the given 'fmt ' chunk, a LIST chunk of odd size, and 8 bytes of data.
	static sbyte* Wav(string name, byte[] fmt)
	{
		string path = Path.Combine(Path.GetTempPath(), name);
		using (var w = new BinaryWriter(File.Create(path)))
		{
			void Chunk(string id, byte[] body)
			{
				// An odd body gets a pad byte, so the 5-byte LIST body tests that the reader steps
				// over padding to reach the data chunk.
				w.Write(id.ToCharArray()); w.Write(body.Length); w.Write(body);
				if ((body.Length & 1) != 0) w.Write((byte)0);
			}
			w.Write("RIFF".ToCharArray()); w.Write(0); w.Write("WAVE".ToCharArray());
			Chunk("fmt ", fmt);
			Chunk("LIST", "INFOx"u8.ToArray());
			Chunk("data", new byte[] { 1, 2, 3, 4, 5, 6, 7, 8 });
			// The RIFF size, written as 0 at first, is set to the file length minus the 8 header
			// bytes.
			w.Seek(4, SeekOrigin.Begin); w.Write((int)w.BaseStream.Length - 8);
		}
		return (sbyte*)Marshal.StringToHGlobalAnsi(path);
	}

	// wFormatTag, 2 channels of 16 bits at 44100 Hz, then what follows.
	static byte[] Fmt(ushort tag, params byte[] more)
	{
		var s = new MemoryStream();
		var w = new BinaryWriter(s);
		// 176400 is 44100 samples x 4 bytes, and block align 4 is 2 channels x 2 bytes; with no
		// extra bytes the body is exactly 16 bytes.
		w.Write(tag); w.Write((ushort)2); w.Write(44100); w.Write(176400); w.Write((ushort)4); w.Write((ushort)16); w.Write(more);
		return s.ToArray();
	}

	[Fact]
	public void WaveFileReadsFormatAndData()
	{
		CWaveSoundRead wave;
		byte* buf = stackalloc byte[8];
		uint n;
		Module.CWaveSoundRead_ctor(&wave);
		Assert.Equal(0, Module.CWaveSoundRead_Open(&wave, Wav("pcm.wav", Fmt(1))));
		tWAVEFORMATEX f = *wave.m_pWfx;
		Assert.Equal((1, 2, 44100u, 176400u, 4, 16, 0), (f.wFormatTag, f.nChannels, f.nSamplesPerSec, f.nAvgBytesPerSec, f.nBlockAlign, f.wBitsPerSample, f.cbSize));
		// Reads of 5 and 5 from the 8 data bytes return 5 and 3.
		Assert.Equal(0, Module.CWaveSoundRead_Read(&wave, 5, buf, &n));
		Assert.Equal(5u, n);
		Assert.Equal(0, Module.CWaveSoundRead_Read(&wave, 5, buf + 5, &n));
		Assert.Equal(3u, n);
		Assert.Equal(new byte[] { 1, 2, 3, 4, 5, 6, 7, 8 }, new Span<byte>(buf, 8).ToArray());
		Assert.Equal(0, Module.CWaveSoundRead_Read(&wave, 5, buf, &n));
		Assert.Equal(0u, n);
		Assert.Equal(0, Module.CWaveSoundRead_Reset(&wave));
		buf[0] = 0;
		// After Reset the data is read from its start again, so buf[0] is back to 1.
		Assert.Equal(0, Module.CWaveSoundRead_Read(&wave, 2, buf, &n));
		Assert.Equal((2u, 1), (n, buf[0]));
		Module.CWaveSoundRead_dtor(&wave);
		Assert.True(wave.m_pWfx == null);
	}

	[Fact]
	public void WaveFormatOtherThanPcmKeepsItsExtraBytes()
	{
		CWaveSoundRead wave;
		Module.CWaveSoundRead_ctor(&wave);
		// Format tag 2 with cbSize 2 and two extra bytes, which must appear just past the struct.
		Assert.Equal(0, Module.CWaveSoundRead_Open(&wave, Wav("adpcm.wav", Fmt(2, 2, 0, 0xAB, 0xCD))));
		Assert.Equal((2, 2), (wave.m_pWfx->wFormatTag, wave.m_pWfx->cbSize));
		Assert.Equal((0xAB, 0xCD), (((byte*)(wave.m_pWfx + 1))[0], ((byte*)(wave.m_pWfx + 1))[1]));
		Module.CWaveSoundRead_dtor(&wave);
	}

	[Fact]
	public void WaveOpenFailsOnMissingOrOtherFiles()
	{
		CWaveSoundRead wave;
		string text = Path.Combine(Path.GetTempPath(), "text.wav");
		File.WriteAllText(text, "not a RIFF WAVE file");
		Module.CWaveSoundRead_ctor(&wave);
		Assert.Equal(E_FAIL, Module.CWaveSoundRead_Open(&wave, (sbyte*)Marshal.StringToHGlobalAnsi("/nonexistent/a.wav")));
		Module.CWaveSoundRead_dtor(&wave);
		Assert.Equal(E_FAIL, Module.CWaveSoundRead_Open(&wave, (sbyte*)Marshal.StringToHGlobalAnsi(text)));
		// A 12-byte fmt chunk is shorter than the 16 bytes ReadMMIO requires.
		Assert.Equal(E_FAIL, Module.CWaveSoundRead_Open(&wave, Wav("short.wav", new byte[12])));
		Module.CWaveSoundRead_dtor(&wave);
		Assert.Equal(0, Module.CWaveSoundRead_Open(&wave, Wav("good.wav", Fmt(1))));
		Module.CWaveSoundRead_dtor(&wave);
		// After a good open and its destructor, the same struct must fail cleanly again.
		Assert.Equal(E_FAIL, Module.CWaveSoundRead_Open(&wave, (sbyte*)Marshal.StringToHGlobalAnsi("/nonexistent/a.wav")));
		Module.CWaveSoundRead_dtor(&wave);
	}
}
