/*
 * Views a shared block holding a 4-byte sprite count followed by MAX_SPRITES records of
 * SpriteInfo.size bytes, and hands out a SpriteInfo for indexes below the stored count.
 */
using System;
using System.Runtime.InteropServices;

namespace GUI
{
	/// <summary>
	/// Memory Mapped file struct for sharing sprite infos with the main C++ app
	/// </summary>
	class SpritesMMF
	{
		#region interface funcs
		public SpritesMMF( IntPtr start )
		{
			int offs = 0;
			this.start = start;
			
			p_count = start;
			offs = 4;
			p_list = (IntPtr)(start.ToInt32()+offs);
			offs += SpriteInfo.size*MAX_SPRITES;
			size = offs;
		}
		public IntPtr basePtr{ get{ return start; } }
		public int count{ get { return Marshal.ReadInt32( p_count ); } }
		public SpriteInfo getSpriteInfo( uint id ){
			if( id < count ){
				IntPtr ptr;
				// count is read from shared memory on each call; entry 3 starts 4 + 3 × 112 = 340
				// bytes after start.
				ptr = (IntPtr)(p_list.ToInt32()) + (int)(id*SpriteInfo.size);
				return new SpriteInfo (ptr);
			}
			return null;
		}
		#endregion

		private const int MAX_SPRITES = 800;
		IntPtr start;
		int size;

		//POINTERS
		IntPtr p_count;
		IntPtr p_list;
	}


}
