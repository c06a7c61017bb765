/* Stand-in for Windows' winmm.dll: timeGetTime, and the mmio calls that Module makes over C FILEs
   opened for reading. A handle is a slot in this file's own table of open files. */
#include <stdio.h>
#include <time.h>

#define MMSYSERR_INVALHANDLE  5
#define MMIOERR_CANNOTSEEK    263
#define MMIOERR_CHUNKNOTFOUND 265
#define MMIO_FINDCHUNK        0x0010
#define FOURCC(a, b, c, d)    ((unsigned)(a) | (unsigned)(b) << 8 | (unsigned)(c) << 16 | (unsigned)(d) << 24)

typedef struct { unsigned ckid, cksize, fccType, dwDataOffset, dwFlags; } MMCKINFO;

#define MAX_FILES 16
static FILE *files[MAX_FILES];

unsigned timeGetTime(void)
{
	struct timespec t;
	clock_gettime(CLOCK_MONOTONIC, &t);
	return (unsigned)(t.tv_sec * 1000 + t.tv_nsec / 1000000);
}

static FILE *file(void *h)
{
	size_t slot = (size_t)h;
	return slot >= 1 && slot <= MAX_FILES ? files[slot - 1] : NULL;
}

void *mmioOpenA(const char *name, void *info, unsigned flags)
{
	for (size_t i = 0; i < MAX_FILES; i++)
		if (!files[i])
			return (files[i] = fopen(name, "rb")) ? (void *)(i + 1) : NULL;
	return NULL;
}

unsigned mmioClose(void *h, unsigned flags)
{
	FILE *f = file(h);
	if (!f) return MMSYSERR_INVALHANDLE;
	fclose(f);
	files[(size_t)h - 1] = NULL;
	return 0;
}

int mmioRead(void *h, char *buf, int n)
{
	FILE *f = file(h);
	return f ? (int)fread(buf, 1, n, f) : -1;
}

int mmioSeek(void *h, int offset, int origin)
{
	FILE *f = file(h);
	return f && fseek(f, offset, origin) == 0 ? (int)ftell(f) : -1;
}

/* Seeks past the chunk's data and its pad byte. */
static int skip(FILE *f, const MMCKINFO *ck)
{
	return fseek(f, (long)ck->dwDataOffset + ck->cksize + (ck->cksize & 1), SEEK_SET);
}

unsigned mmioDescend(void *h, MMCKINFO *ck, const MMCKINFO *parent, unsigned flags)
{
	FILE *f = file(h);
	unsigned want = ck->ckid, header[2];
	long pos;
	if (!f) return MMSYSERR_INVALHANDLE;
	for (;;) {
		pos = ftell(f);
		if ((parent && pos + 8 > (long)parent->dwDataOffset + parent->cksize) || fread(header, 4, 2, f) != 2)
			return MMIOERR_CHUNKNOTFOUND;
		ck->ckid = header[0];
		ck->cksize = header[1];
		ck->dwDataOffset = (unsigned)pos + 8;
		ck->dwFlags = 0;
		if ((ck->ckid == FOURCC('R', 'I', 'F', 'F') || ck->ckid == FOURCC('L', 'I', 'S', 'T'))
		    && fread(&ck->fccType, 4, 1, f) != 1)
			return MMIOERR_CHUNKNOTFOUND;
		if (!(flags & MMIO_FINDCHUNK) || ck->ckid == want)
			return 0;
		if (skip(f, ck))
			return MMIOERR_CHUNKNOTFOUND;
	}
}

unsigned mmioAscend(void *h, MMCKINFO *ck, unsigned flags)
{
	FILE *f = file(h);
	if (!f) return MMSYSERR_INVALHANDLE;
	return skip(f, ck) ? MMIOERR_CANNOTSEEK : 0;
}
