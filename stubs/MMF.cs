// Stand-in for the Windows CE file-mapping calls GraphicLib makes (CreateFileMapping, MapViewOfFile,
// UnmapViewOfFile, CloseHandle, GetLastError) to share one named block with the graphics process.
// A named mapping is the file /dev/shm/<name>, mapped whole below 2 GiB because the GUI code does its
// pointer arithmetic in 32-bit ints; a view is a pointer into that block. Every process that maps the
// name holds a shared flock on it; one that finds no other holder zeroes the file, as a new mapping
// starts zeroed, and GetLastError is 0. Otherwise the mapping already exists and GetLastError is 183.
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;

namespace GUI
{
	static class MMF
	{
		public static readonly IntPtr INVALID_HANDLE_VALUE = new IntPtr(-1);

		const int ERROR_INVALID_PARAMETER = 87, ERROR_ALREADY_EXISTS = 183;
		const int O_RDWR = 2, O_CREAT = 0x40, PROT_RW = 3, MAP_SHARED = 1, MAP_FIXED_NOREPLACE = 0x100000;
		const int LOCK_SH = 1, LOCK_EX = 2, LOCK_NB = 4;

		class Mapping
		{
			public int fd;
			public long size;
			public int views;
			public bool closed;
		}
		// Keyed by the block's address, which is also the handle.
		static Dictionary<IntPtr, Mapping> maps = new Dictionary<IntPtr, Mapping>();
		static int lastError;

		[DllImport("libc", SetLastError = true)] static extern int open(string path, int flags, int mode);
		[DllImport("libc", SetLastError = true)] static extern int close(int fd);
		[DllImport("libc", SetLastError = true)] static extern int flock(int fd, int op);
		[DllImport("libc", SetLastError = true)] static extern int ftruncate(int fd, long length);
		[DllImport("libc", SetLastError = true)] static extern IntPtr mmap(IntPtr addr, UIntPtr length, int prot, int flags, int fd, long offset);
		[DllImport("libc", SetLastError = true)] static extern int munmap(IntPtr addr, UIntPtr length);

		public static IntPtr CreateFileMapping(IntPtr hFile, object attributes, uint protect, uint sizeHigh, uint sizeLow, string name)
		{
			lock (maps) {
				long size = ((long)sizeHigh << 32) | sizeLow;
				string path = "/dev/shm/" + name;
				int fd = open(path, O_RDWR | O_CREAT, 0x1B6);
				if (fd < 0) {
					lastError = Marshal.GetLastWin32Error();
					return IntPtr.Zero;
				}
				bool existed = flock(fd, LOCK_EX | LOCK_NB) != 0;
				if (!existed)
					ftruncate(fd, 0);
				flock(fd, LOCK_SH);
				if (new FileInfo(path).Length < size)
					ftruncate(fd, size);
				// Each try asks for a fixed address and is refused if anything is there. Kernels before
				// 4.17 take the address only as a hint, so a block placed too high is given back.
				for (long at = 0x10000000; at + size < 0x7FFFFFFF; at += 0x1000000) {
					IntPtr p = mmap(new IntPtr(at), new UIntPtr((ulong)size), PROT_RW, MAP_SHARED | MAP_FIXED_NOREPLACE, fd, 0);
					if (p == new IntPtr(-1))
						continue;
					if (p.ToInt64() + size < 0x7FFFFFFF) {
						maps[p] = new Mapping { fd = fd, size = size };
						lastError = existed ? ERROR_ALREADY_EXISTS : 0;
						return p;
					}
					munmap(p, new UIntPtr((ulong)size));
				}
				close(fd);
				lastError = 8; // ERROR_NOT_ENOUGH_MEMORY
				return IntPtr.Zero;
			}
		}

		public static IntPtr MapViewOfFile(IntPtr hMapping, uint access, uint offsetHigh, uint offsetLow, uint size)
		{
			lock (maps) {
				Mapping m;
				long offset = ((long)offsetHigh << 32) | offsetLow;
				if (!maps.TryGetValue(hMapping, out m) || m.closed || offset + size > m.size) {
					lastError = ERROR_INVALID_PARAMETER;
					return IntPtr.Zero;
				}
				m.views++;
				return new IntPtr(hMapping.ToInt64() + offset);
			}
		}

		public static bool UnmapViewOfFile(IntPtr view)
		{
			lock (maps) {
				foreach (KeyValuePair<IntPtr, Mapping> e in maps) {
					long off = view.ToInt64() - e.Key.ToInt64();
					if (off >= 0 && off < e.Value.size && e.Value.views > 0) {
						e.Value.views--;
						Release(e.Key, e.Value);
						return true;
					}
				}
				lastError = ERROR_INVALID_PARAMETER;
				return false;
			}
		}

		public static bool CloseHandle(IntPtr handle)
		{
			lock (maps) {
				Mapping m;
				if (!maps.TryGetValue(handle, out m) || m.closed) {
					lastError = 6; // ERROR_INVALID_HANDLE
					return false;
				}
				m.closed = true;
				Release(handle, m);
				return true;
			}
		}

		public static int GetLastError()
		{
			return lastError;
		}

		// As on Windows, views stay valid after the handle is closed: the block goes with the last of them.
		static void Release(IntPtr addr, Mapping m)
		{
			if (!m.closed || m.views > 0)
				return;
			munmap(addr, new UIntPtr((ulong)m.size));
			close(m.fd);
			maps.Remove(addr);
		}
	}
}
