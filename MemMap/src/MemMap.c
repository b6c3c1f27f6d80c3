/*
 * MemMap.c - the native section table of the SCADA memory map ("MemMap.wl").
 *
 * Called from SCADATools/src/FXMemoryMaps.cs (FXMemoryMap P/Invokes
 * DllImport("./MemMap.wl")); every export below has the name and a C signature matching one
 * declaration there (int = int32, uint = uint32, bool = 4-byte BOOL, Byte* = unsigned char*).
 * Build: gcc -shared -fPIC -O2 -o libMemMap.so MemMap/src/MemMap.c, then install it as
 * MemMap.wl next to SCADATools.dll: Mono looks for the literal file "./MemMap.wl" first in the
 * folder of the assembly holding the DllImport, then relative to the current directory; its
 * lib<name>.so probing does not work for a "./" name, so a file called libMemMap.so is never found.
 *
 * Model. The map's bytes live in the managed MemoryStream that FXMemoryMap passes as pMemMapArray
 * (sized to FullSize() after the last AddSection); this file only keeps the table. Each map
 * (CreateAndAddMemMapExemplar returns its index) holds its sections in AddSection order. A
 * section of S bytes and N buffers (N < 1 counts as 1) owns the ring of N buffers of S bytes at
 * [addr, addr + S*N); sections follow one another, so FullSize = sum of S*N and MomentarySize =
 * sum of S (the editor's "total" and "momentary" sizes, NormeVia MemMapEditForm).
 * ptr (0..N-1) is the write pointer: the "empty" buffer is the ring slot ptr (the one being
 * written), the "full" buffer is slot ptr-1 (the last one completed, i.e. the section's
 * momentary data, read by GetByte/TestResults at GetSectionFullBufferAddr). Writers fill the
 * empty buffer and Inc_iPtr publishes it. Fresh data since old_ptr = slots old_ptr..ptr-1.
 *
 * Names. Mono 6.8 marshals a C# char[] (default Ansi) as a temporary copy of one byte per char,
 * the low byte of each UTF-16 unit (so "м1ш" arrives as "<1H"), with no length, no conversion to
 * UTF-8 and no terminator: the copy lies in a zero-filled stack block rounded up to 16 bytes
 * (seen on aarch64), so it is NUL-terminated unless its length is a multiple of 16, in which case
 * the following stack bytes (a saved frame pointer, different on each call) trail it. An empty
 * array arrives as NULL.
 * Names are therefore read up to a NUL (at most NAME_SCAN bytes) and compared as raw bytes; when
 * no exact match exists, a name whose length is 16*m plus up to 8 trailing bytes is also tried as
 * its first 16*m bytes (see name_alt). Different names whose low bytes coincide ("а" U+0430 vs
 * "0") are indistinguishable here; the first section added wins, as for duplicate names.
 *
 * Not thread-safe by itself: FXMemoryMap's callers lock the map object around fills and reads.
 */
#include <limits.h>
#include <stdlib.h>
#include <string.h>

#define EXPORT __attribute__((visibility("default")))
#define NAME_SCAN 1024

typedef struct {
    unsigned char *name;
    int nlen;
    int size;  /* bytes per buffer */
    int bufs;  /* buffers in the ring, >= 1 */
    int addr;  /* offset of ring slot 0 in the map */
    int ptr;   /* write pointer: ring slot of the empty buffer */
} Section;

typedef struct {
    Section *sec;
    int count, cap;
    int full;      /* sum of size*bufs */
    int momentary; /* sum of size */
} Map;

static Map **g_maps;
static int g_nmaps, g_capmaps;

static Map *get_map(int m) { return (m >= 0 && m < g_nmaps) ? g_maps[m] : NULL; }

static Section *get_sec(int m, int s)
{
    Map *map = get_map(m);
    return (map && s >= 0 && s < map->count) ? &map->sec[s] : NULL;
}

static int slot_addr(const Section *sc, int slot) { return sc->addr + slot * sc->size; }
static int full_slot(const Section *sc) { return (sc->ptr + sc->bufs - 1) % sc->bufs; }

static int norm_slot(const Section *sc, int p)
{
    p %= sc->bufs;
    return p < 0 ? p + sc->bufs : p;
}

/* ---- names ---- */

static int name_len(const char *p)
{
    int n = 0;
    if (p)
        while (n < NAME_SCAN && p[n])
            n++;
    return n;
}

/* Length the name may really have if Mono left it unterminated (see the header), or -1. */
static int name_alt(int n)
{
    int k = n - n % 16;
    return (k >= 16 && n % 16 >= 1 && n % 16 <= 8) ? k : -1;
}

static int same_prefix(const Section *sc, const char *p, int len)
{
    return len >= 0 && len <= sc->nlen && (len == 0 || memcmp(sc->name, p, (size_t)len) == 0);
}

static int find_section(int m, const char *p)
{
    Map *map = get_map(m);
    int n = name_len(p), i;
    if (!map)
        return -1;
    for (i = 0; i < map->count; i++)
        if (map->sec[i].nlen == n && same_prefix(&map->sec[i], p, n))
            return i;
    for (i = 0; i < map->count; i++) {
        const Section *sc = &map->sec[i];
        int sa = name_alt(sc->nlen), qa = name_alt(n);
        if ((sa >= 0 && (sa == n || sa == qa) && same_prefix(sc, p, sa)) ||
            (qa >= 0 && qa == sc->nlen && same_prefix(sc, p, qa)))
            return i;
    }
    return -1;
}

/* ---- helpers shared by the index and name exports ---- */

static void pre_copy(Section *sc, unsigned char *mem)
{
    int f = full_slot(sc);
    if (mem && sc->size > 0 && f != sc->ptr)
        memcpy(mem + slot_addr(sc, sc->ptr), mem + slot_addr(sc, f), (size_t)sc->size);
}

static void inc_ptr(Section *sc) { sc->ptr = (sc->ptr + 1) % sc->bufs; }

static int fresh_count(const Section *sc, int old_ptr)
{
    return (sc->ptr - norm_slot(sc, old_ptr) + sc->bufs) % sc->bufs;
}

/* ---- byte helpers ---- */

/* Swaps the two bytes of each 16-bit word over the first sz BYTES (the Modbus driver passes the
 * byte count it then copies); an odd trailing byte is left alone. */
EXPORT void XCHG_BYTES_IN_WORDS(unsigned char *pArr, int sz)
{
    int i;
    if (!pArr)
        return;
    for (i = 0; i + 1 < sz; i += 2) {
        unsigned char t = pArr[i];
        pArr[i] = pArr[i + 1];
        pArr[i + 1] = t;
    }
}

/* Bit numbering: bit 0 is the least significant bit of byte 0, bit 8 that of byte 1. */
EXPORT void SetBit(unsigned char *pArr, int bit, unsigned char val)
{
    if (!pArr || bit < 0)
        return;
    if (val)
        pArr[bit >> 3] |= (unsigned char)(1u << (bit & 7));
    else
        pArr[bit >> 3] &= (unsigned char)~(1u << (bit & 7));
}

EXPORT unsigned char TestBit(unsigned char *pArr, int bit)
{
    if (!pArr || bit < 0)
        return 0;
    return (unsigned char)((pArr[bit >> 3] >> (bit & 7)) & 1u);
}

/* ---- maps and sections ---- */

EXPORT int CreateAndAddMemMapExemplar(void)
{
    Map *map;
    if (g_nmaps == g_capmaps) {
        int cap = g_capmaps ? g_capmaps * 2 : 4;
        Map **nm = (Map **)realloc(g_maps, (size_t)cap * sizeof(*nm));
        if (!nm)
            return -1;
        g_maps = nm;
        g_capmaps = cap;
    }
    map = (Map *)calloc(1, sizeof(*map));
    if (!map)
        return -1;
    g_maps[g_nmaps] = map;
    return g_nmaps++;
}

/* Frees every map; indices handed out before become invalid (calls on them do nothing) and
 * numbering starts again at 0. */
EXPORT void DestroyAllMemMaps(void)
{
    int i, j;
    for (i = 0; i < g_nmaps; i++) {
        for (j = 0; j < g_maps[i]->count; j++)
            free(g_maps[i]->sec[j].name);
        free(g_maps[i]->sec);
        free(g_maps[i]);
    }
    free(g_maps);
    g_maps = NULL;
    g_nmaps = g_capmaps = 0;
}

/* Appends a section after the previous ones. A negative size counts as 0, fewer than 1 buffer
 * as 1. A section that would take the map past INT_MAX bytes is not added. */
EXPORT void AddSection(int MemMapIndex, const char *pName, int byteSize, int BufQuantity)
{
    Map *map = get_map(MemMapIndex);
    Section *sc;
    int n = name_len(pName);
    long long bytes;
    if (!map)
        return;
    if (byteSize < 0)
        byteSize = 0;
    if (BufQuantity < 1)
        BufQuantity = 1;
    bytes = (long long)byteSize * BufQuantity;
    if (bytes > (long long)INT_MAX - map->full)
        return;
    if (map->count == map->cap) {
        int cap = map->cap ? map->cap * 2 : 16;
        Section *ns = (Section *)realloc(map->sec, (size_t)cap * sizeof(*ns));
        if (!ns)
            return;
        map->sec = ns;
        map->cap = cap;
    }
    sc = &map->sec[map->count];
    sc->name = (unsigned char *)malloc((size_t)n + 1);
    if (!sc->name)
        return;
    if (n)
        memcpy(sc->name, pName, (size_t)n);
    sc->name[n] = 0;
    sc->nlen = n;
    sc->size = byteSize;
    sc->bufs = BufQuantity;
    sc->addr = map->full;
    sc->ptr = 0;
    map->full += (int)bytes;
    map->momentary += byteSize;
    map->count++;
}

EXPORT int GetSectionIndex(int MemMapIndex, const char *pName) { return find_section(MemMapIndex, pName); }

EXPORT int FullSize(int MemMapIndex)
{
    Map *map = get_map(MemMapIndex);
    return map ? map->full : 0;
}

EXPORT int MomentarySize(int MemMapIndex)
{
    Map *map = get_map(MemMapIndex);
    return map ? map->momentary : 0;
}

EXPORT int GetSectionSize(int MemMapIndex, int SectionIndex)
{
    Section *sc = get_sec(MemMapIndex, SectionIndex);
    return sc ? sc->size : 0;
}

/* Offset of the section (its ring slot 0) in the map; -1 when unknown. */
EXPORT int GetSectionAddr(int MemMapIndex, int SecIndex)
{
    Section *sc = get_sec(MemMapIndex, SecIndex);
    return sc ? sc->addr : -1;
}

EXPORT int GetSectionAddr_s(int MemMapIndex, const char *pName)
{
    return GetSectionAddr(MemMapIndex, find_section(MemMapIndex, pName));
}

/* Offset of the last completed buffer (the momentary data); 0xFFFFFFFF when unknown. */
EXPORT unsigned int GetSectionFullBufferAddr(int MemMapIndex, int SecIndex)
{
    Section *sc = get_sec(MemMapIndex, SecIndex);
    return sc ? (unsigned int)slot_addr(sc, full_slot(sc)) : 0xFFFFFFFFu;
}

/* Offset of the buffer being written (slot ptr); 0xFFFFFFFF when unknown. */
EXPORT unsigned int GetSectionEmptyBufferAddr(int MemMapIndex, int SecIndex)
{
    Section *sc = get_sec(MemMapIndex, SecIndex);
    return sc ? (unsigned int)slot_addr(sc, sc->ptr) : 0xFFFFFFFFu;
}

/* The write pointer as a byte offset in the map (= GetSectionEmptyBufferAddr); -1 if unknown. */
EXPORT int GetRealSectionPtr(int MemMapIndex, int SecIndex)
{
    Section *sc = get_sec(MemMapIndex, SecIndex);
    return sc ? slot_addr(sc, sc->ptr) : -1;
}

/* ---- write pointer and ring ---- */

EXPORT int GetCurrentSectionPointer(int MemMapIndex, int sec_number)
{
    Section *sc = get_sec(MemMapIndex, sec_number);
    return sc ? sc->ptr : -1;
}

EXPORT int GetCurrentSectionPointer_s(int MemMapIndex, const char *pName)
{
    return GetCurrentSectionPointer(MemMapIndex, find_section(MemMapIndex, pName));
}

EXPORT void Inc_iPtr(int MemMapIndex, int sec_number)
{
    Section *sc = get_sec(MemMapIndex, sec_number);
    if (sc)
        inc_ptr(sc);
}

EXPORT void Inc_iPtr_s(int MemMapIndex, const char *pName)
{
    Inc_iPtr(MemMapIndex, find_section(MemMapIndex, pName));
}

/* Copies the full buffer into the empty one, so a partial write (a bit, a few bytes) followed by
 * Inc_iPtr keeps the rest of the section's data. */
EXPORT void PreCopyBufferToCurrentIPTR(int MemMapIndex, int SectionIndex, unsigned char *pMemMapArray)
{
    Section *sc = get_sec(MemMapIndex, SectionIndex);
    if (sc)
        pre_copy(sc, pMemMapArray);
}

EXPORT void PreCopyBufferToCurrentIPTR_s(int MemMapIndex, const char *Name, unsigned char *pMemMapArray)
{
    PreCopyBufferToCurrentIPTR(MemMapIndex, find_section(MemMapIndex, Name), pMemMapArray);
}

/* Bytes written since old_ptr: buffers in slots old_ptr..ptr-1 (ring distance, so N writes
 * in a row look like none) times the section size; 0 when unknown. */
EXPORT int GetFreshDataSize(int MemMapIndex, int sec_number, int old_ptr)
{
    Section *sc = get_sec(MemMapIndex, sec_number);
    return sc ? fresh_count(sc, old_ptr) * sc->size : 0;
}

EXPORT int GetFreshDataSize_s(int MemMapIndex, const char *pName, int old_ptr)
{
    return GetFreshDataSize(MemMapIndex, find_section(MemMapIndex, pName), old_ptr);
}

/* Copies those buffers, oldest first, into pOutArray (GetFreshDataSize bytes). */
EXPORT void GetFreshData(int MemMapIndex, int sec_number, unsigned char *pMemMapArray, int old_ptr,
                         unsigned char *pOutArray)
{
    Section *sc = get_sec(MemMapIndex, sec_number);
    int i, cnt, slot;
    if (!sc || !pMemMapArray || !pOutArray || sc->size == 0)
        return;
    cnt = fresh_count(sc, old_ptr);
    slot = norm_slot(sc, old_ptr);
    for (i = 0; i < cnt; i++, slot = (slot + 1) % sc->bufs)
        memcpy(pOutArray + (size_t)i * (size_t)sc->size, pMemMapArray + slot_addr(sc, slot), (size_t)sc->size);
}

EXPORT void GetFreshData_s(int MemMapIndex, const char *pName, unsigned char *pMemMapArray, int old_ptr,
                           unsigned char *pOutArray)
{
    GetFreshData(MemMapIndex, find_section(MemMapIndex, pName), pMemMapArray, old_ptr, pOutArray);
}

/* Address of ring slot iPtr (taken modulo the buffer count); NULL when unknown. */
EXPORT unsigned char *pGetBufferFromPtr(int MemMapIndex, int SectionIndex, int iPtr, unsigned char *pMemMapArray)
{
    Section *sc = get_sec(MemMapIndex, SectionIndex);
    if (!sc || !pMemMapArray)
        return NULL;
    return pMemMapArray + slot_addr(sc, norm_slot(sc, iPtr));
}

EXPORT void CopyBufferFromPtr(int MemMapIndex, int SectionIndex, int iPtr, unsigned char *pMemMapArray,
                              unsigned char *pBuf)
{
    unsigned char *src = pGetBufferFromPtr(MemMapIndex, SectionIndex, iPtr, pMemMapArray);
    Section *sc = get_sec(MemMapIndex, SectionIndex);
    if (src && pBuf && sc->size > 0)
        memcpy(pBuf, src, (size_t)sc->size);
}

/* ---- filling ---- */

/* Writes sz bytes at sec_offs into the section's empty buffer (clipped to the section), then
 * publishes it if bInc_iPtr. No pre-copy: call PreCopyBufferToCurrentIPTR first for a partial
 * update, so that several FillSection calls can build one buffer before the increment. */
EXPORT void FillSection(int MemMapIndex, int index, int sec_offs, unsigned char *pArr, int sz, int bInc_iPtr,
                        unsigned char *pMemMapArray)
{
    Section *sc = get_sec(MemMapIndex, index);
    if (!sc || !pMemMapArray || sec_offs < 0 || sec_offs > sc->size)
        return;
    if (sz > sc->size - sec_offs)
        sz = sc->size - sec_offs;
    if (pArr && sz > 0)
        memcpy(pMemMapArray + slot_addr(sc, sc->ptr) + sec_offs, pArr, (size_t)sz);
    if (bInc_iPtr)
        inc_ptr(sc);
}

/* Spreads sz bytes of momentary-layout data (sections back to back, as CopyOnlyMomentaryDataToArray
 * produces) over section SecIndex and the ones after it: each section reached gets its next S
 * bytes written into its empty buffer (pre-copied first if only partly covered) and its pointer
 * advanced, so readers, GetSectionPtr and GetFreshData see the new data. Bytes past the last
 * section are ignored; sections of 0 bytes are passed over unchanged. */
EXPORT void FillMemMapTransparentlyFrom(int MemMapIndex, int SecIndex, unsigned char *pSrcArr,
                                        unsigned char *pMemMapArray, int sz)
{
    Map *map = get_map(MemMapIndex);
    int s;
    if (!map || !pSrcArr || !pMemMapArray || SecIndex < 0)
        return;
    for (s = SecIndex; s < map->count && sz > 0; s++) {
        Section *sc = &map->sec[s];
        int n = sz < sc->size ? sz : sc->size;
        if (n == 0)
            continue;
        if (n < sc->size)
            pre_copy(sc, pMemMapArray);
        memcpy(pMemMapArray + slot_addr(sc, sc->ptr), pSrcArr, (size_t)n);
        inc_ptr(sc);
        pSrcArr += n;
        sz -= n;
    }
}

EXPORT void FillMemMapTransparentlyFrom_s(int MemMapIndex, const char *SecName, unsigned char *pSrcArr,
                                          unsigned char *pMemMapArray, int sz)
{
    int s = find_section(MemMapIndex, SecName);
    if (s >= 0)
        FillMemMapTransparentlyFrom(MemMapIndex, s, pSrcArr, pMemMapArray, sz);
}

EXPORT void FillMemMapTransparentlyFull(int MemMapIndex, unsigned char *pSrcArray, unsigned char *pMemMapArray,
                                        int sz)
{
    FillMemMapTransparentlyFrom(MemMapIndex, 0, pSrcArray, pMemMapArray, sz);
}

/* Copies the full buffer of every section, back to back, into pOutArr (MomentarySize bytes).
 * Returns 1 (true) on success, 0 (false) for an unknown map or a NULL array with data to copy. */
EXPORT int CopyOnlyMomentaryDataToArray(int MemMapIndex, unsigned char *pMemMapArray, unsigned char *pOutArr)
{
    Map *map = get_map(MemMapIndex);
    int s;
    if (!map)
        return 0;
    if (map->momentary == 0)
        return 1;
    if (!pMemMapArray || !pOutArr)
        return 0;
    for (s = 0; s < map->count; s++) {
        Section *sc = &map->sec[s];
        if (sc->size > 0)
            memcpy(pOutArr, pMemMapArray + slot_addr(sc, full_slot(sc)), (size_t)sc->size);
        pOutArr += sc->size;
    }
    return 1;
}
