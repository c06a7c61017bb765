unsafe partial class Module
{
	private const ushort WAVE_FORMAT_PCM = 1;

	/// <summary>
	/// Descends into the RIFF chunk, checks its RIFF and WAVE codes and reads the fmt chunk into a
	/// block of sizeof(tWAVEFORMATEX) + cbSize bytes; the caller owns *ppwfxInfo on success, and
	/// any failure after allocation frees it and sets it to null.
	/// </summary>
	public static int ReadMMIO(HMMIO__* hmmioIn, _MMCKINFO* pckInRIFF, tWAVEFORMATEX** ppwfxInfo)
	{
		_MMCKINFO	ckIn;
		// Zeroed so a PCM format, which stores no cbSize, keeps cbSize 0 and gets no extra bytes.
		tWAVEFORMATEX	wfx = default(tWAVEFORMATEX);

		if( 0 != mmioDescend(hmmioIn, pckInRIFF, null, 0) ){
			return E_FAIL;
		}
		if( pckInRIFF->ckid != (uint)('R' | ('I' << 8) | ('F' << 16) | ('F' << 24))
		 || pckInRIFF->fccType != (uint)('W' | ('A' << 8) | ('V' << 16) | ('E' << 24)) ){
			return E_FAIL;
		}

		ckIn.ckid = (uint)('f' | ('m' << 8) | ('t' << 16) | (' ' << 24));
		if( 0 != mmioDescend(hmmioIn, &ckIn, pckInRIFF, MMIO_FINDCHUNK) ){
			return E_FAIL;
		}
		// PCM: 16 bytes; other formats: cbSize and that many extra bytes follow.
		if( ckIn.cksize < 16 || mmioRead(hmmioIn, (sbyte*)&wfx, 16) != 16 ){
			return E_FAIL;
		}
		if( wfx.wFormatTag != WAVE_FORMAT_PCM && mmioRead(hmmioIn, (sbyte*)&wfx.cbSize, 2) != 2 ){
			return E_FAIL;
		}

		if( ( *ppwfxInfo = (tWAVEFORMATEX*)@new((uint)sizeof(tWAVEFORMATEX) + wfx.cbSize) ) == null ){
			return E_FAIL;
		}
		**ppwfxInfo = wfx;
		if( ( wfx.cbSize > 0 && mmioRead(hmmioIn, (sbyte*)(*ppwfxInfo + 1), wfx.cbSize) != wfx.cbSize )
		 || 0 != mmioAscend(hmmioIn, &ckIn, 0) ){
			delete(*ppwfxInfo);
			*ppwfxInfo = null;
			return E_FAIL;
		}
		return 0;
	}

	/// <summary>
	/// cksize counts what is left of the chunk: with 8 bytes left, reads of 5 and 5 return 5 and
	/// then 3, and any further read returns 0.
	/// </summary>
	public static int WaveReadFile(HMMIO__* hmmioIn, uint cbRead, byte* pbDest, _MMCKINFO* pckIn, uint* cbActualRead)
	{
		*cbActualRead = 0;
		if( cbRead > pckIn->cksize ){
			cbRead = pckIn->cksize;
		}
		if( mmioRead(hmmioIn, (sbyte*)pbDest, (int)cbRead) != (int)cbRead ){
			return E_FAIL;
		}
		pckIn->cksize -= cbRead;
		*cbActualRead = cbRead;
		return 0;
	}
}
