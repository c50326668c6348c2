/*
 * Wraps one fixed-size sprite record in a memory block shared with native code, exposing each
 * 4-byte slot as a property that reads or writes the memory on every access. The constructor
 * computes one pointer per slot from the record's start, and SpritesMMF creates these wrappers at
 * a stride of size bytes. Nothing is cached, so values written by the other side show up on the
 * next read and every setter changes the shared block at once. The animation slots are private and
 * are written together through setAnimationParam.
 */
using System;
using System.Runtime.InteropServices;

namespace GUI
{
	/// <summary>
	/// Memory Mapped file struct for sharing sprite infos with the main C++ app
	/// this class is just a wrapper for that memory block
	/// </summary>
	class SpriteInfo
	{
		/// <summary>
		/// 28 slots of 4 bytes give 112; SpritesMMF uses this as the distance between consecutive
		/// records, so it has to change whenever the layout does.
		/// </summary>
		public const int size = 112;

		public SpriteInfo( IntPtr start )
		{
			// The order of the offs steps defines the layout, not the order of the field
			// declarations: refresh at 0, x at 12, anim_offX at 80 before anim_width at 88, flags
			// at 108.
			int offs = 0;

			p_refresh = start;
			offs += 4;
			p_id = (IntPtr)(start.ToInt32()+offs);
			offs += 4;
			p_visible = (IntPtr)(start.ToInt32()+offs);
			offs += 4;
			p_x = (IntPtr)(start.ToInt32()+offs);
			offs += 4;
			p_y = (IntPtr)(start.ToInt32()+offs);
			offs += 4;
			p_z = (IntPtr)(start.ToInt32()+offs);
			offs += 4;
			p_width = (IntPtr)(start.ToInt32()+offs);
			offs += 4;
			p_height = (IntPtr)(start.ToInt32()+offs);
			offs += 4;
			p_offsetX = (IntPtr)(start.ToInt32()+offs);
			offs += 4;
			p_offsetY = (IntPtr)(start.ToInt32()+offs);
			offs += 4;
			p_totFrames = (IntPtr)(start.ToInt32()+offs);
			offs += 4;
			p_curFrame = (IntPtr)(start.ToInt32()+offs);
			offs += 4;
			p_alpha = (IntPtr)(start.ToInt32()+offs);
			offs += 4;
			p_zoomX= (IntPtr)(start.ToInt32()+offs);
			offs += 4;
			p_zoomY = (IntPtr)(start.ToInt32()+offs);
			offs += 4;
			p_display = (IntPtr)(start.ToInt32()+offs);
			offs += 4;
			p_overlays = (IntPtr)(start.ToInt32()+offs);
			offs += 4;
			p_anim_msec = (IntPtr)(start.ToInt32()+offs);
			offs += 4;
			p_anim_x = (IntPtr)(start.ToInt32()+offs);
			offs += 4;
			p_anim_y = (IntPtr)(start.ToInt32()+offs);
			offs += 4;
			p_anim_offX = (IntPtr)(start.ToInt32()+offs);
			offs += 4;
			p_anim_offY = (IntPtr)(start.ToInt32()+offs);
			offs += 4;
			p_anim_width = (IntPtr)(start.ToInt32()+offs);
			offs += 4;
			p_anim_height = (IntPtr)(start.ToInt32()+offs);
			offs += 4;
			p_anim_alpha = (IntPtr)(start.ToInt32()+offs);
			offs += 4;
			p_extendTouch_x = (IntPtr)(start.ToInt32()+offs);
			offs += 4;
			p_extendTouch_y = (IntPtr)(start.ToInt32()+offs);
			offs += 4;
			p_flags = (IntPtr)(start.ToInt32()+offs);
			offs += 4;

		}

		public bool refresh
		{
			get {
				// Any stored value other than 1 reads as false; the setter writes only 1 or 0.
				int i = Marshal.ReadInt32( p_refresh );
				return (i==1)?true:false;
			}
			set {
				int i = (value==true)?1:0;
				Marshal.WriteInt32( p_refresh, i );
			}
		}
		public int id
		{
			get { return Marshal.ReadInt32( p_id ); }
			set { Marshal.WriteInt32( p_id, value ); }
		}
		public bool visible
		{
			get { 
				// Same encoding as refresh: only 1 reads as true.
				int i =  Marshal.ReadInt32( p_visible );
				return (i==1)?true:false;
			}
			set { 
				int i = (value==true)?1:0;
				Marshal.WriteInt32( p_visible, i );
			}
		}
		public int x
		{
			get { return Marshal.ReadInt32( p_x ); }
			set { Marshal.WriteInt32( p_x, value ); }
		}
		public int y
		{
			get { return Marshal.ReadInt32( p_y ); }
			set { Marshal.WriteInt32( p_y, value ); }
		}
		public int z
		{
			get { return Marshal.ReadInt32( p_z ); }
			set { Marshal.WriteInt32( p_z, value ); }
		}
		public int width
		{
			get { return Marshal.ReadInt32( p_width ); }
			set { Marshal.WriteInt32( p_width, value ); }
		}
		public int height
		{
			get { return Marshal.ReadInt32( p_height ); }
			set { Marshal.WriteInt32( p_height, value ); }
		}
		public int offsetX
		{
			get { return Marshal.ReadInt32( p_offsetX ); }
			set { Marshal.WriteInt32( p_offsetX, value ); }
		}
		public int offsetY
		{
			get { return Marshal.ReadInt32( p_offsetY ); }
			set { Marshal.WriteInt32( p_offsetY, value ); }
		}
		public uint totFrames
		{
			// The casts keep the 32-bit pattern, so values above int.MaxValue round-trip
			// unchanged.
			get { return (uint)Marshal.ReadInt32( p_totFrames ); }
			set { Marshal.WriteInt32( p_totFrames, (int)value ); }
		}
		public uint curFrame
		{
			get { return (uint)Marshal.ReadInt32( p_curFrame ); }
			set { Marshal.WriteInt32( p_curFrame, (int)value ); }
		}
		public byte alpha
		{
			// Only the low byte of the 4-byte slot is returned, so a stored 300 reads as 44; the
			// setter widens the byte, so values written here stay within 0 to 255. display behaves
			// the same way.
			get { return (byte)Marshal.ReadInt32( p_alpha ); }
			set { Marshal.WriteInt32( p_alpha, (int)value ); }
		}
		public int zoomX
		{
			get { return Marshal.ReadInt32( p_zoomX ); }
			set { Marshal.WriteInt32( p_zoomX, value ); }
		}
		public int zoomY
		{
			get { return Marshal.ReadInt32( p_zoomY ); }
			set { Marshal.WriteInt32( p_zoomY, value ); }
		}
		public byte display
		{
			get { return (byte)Marshal.ReadInt32( p_display ); }
			set { Marshal.WriteInt32( p_display, (int)value); }
		}
		public int overlays
		{
			get { return Marshal.ReadInt32( p_overlays ); }
			set { Marshal.WriteInt32( p_overlays, value ); }
		}
		
		//parametri per l'animazione
		private int anim_msec
		{
			// The animation slots are private, so other code sets them only through
			// setAnimationParam.
			get { return Marshal.ReadInt32( p_anim_msec ); }
			set { Marshal.WriteInt32( p_anim_msec, value ); }
		}
		private int anim_x
		{
			get { return Marshal.ReadInt32( p_anim_x ); }
			set { Marshal.WriteInt32( p_anim_x, value ); }
		}
		private int anim_y
		{
			get { return Marshal.ReadInt32( p_anim_y ); }
			set { Marshal.WriteInt32( p_anim_y, value ); }
		}
		private int anim_width
		{
			get { return Marshal.ReadInt32( p_anim_width ); }
			set { Marshal.WriteInt32( p_anim_width, value ); }
		}
		private int anim_height
		{
			get { return Marshal.ReadInt32( p_anim_height ); }
			set { Marshal.WriteInt32( p_anim_height, value ); }
		}
		private int anim_offX
		{
			get { return Marshal.ReadInt32( p_anim_offX ); }
			set { Marshal.WriteInt32( p_anim_offX, value ); }
		}
		private int anim_offY
		{
			get { return Marshal.ReadInt32( p_anim_offY ); }
			set { Marshal.WriteInt32( p_anim_offY, value ); }
		}
		private int anim_alpha
		{
			get { return Marshal.ReadInt32( p_anim_alpha ); }
			set { Marshal.WriteInt32( p_anim_alpha, value ); }
		}

		/// <summary>
		/// Copies all eight parameters into their slots with no range checks, writing the duration
		/// last, and returns true in every case.
		/// </summary>
		public bool setAnimationParam(int duration, int x, int y, int offx, int offy, int w, int h,
								 int a)
		{
			anim_x = x;
			anim_y = y;
			anim_offX = offx;
			anim_offY = offy;
			anim_width = w;
			anim_height = h;
			anim_alpha = a;
			anim_msec = duration;
			return true; //start anim in the next loop , in the main c++ app
		}
		//parametri per il touch (BEGIN ------------------------------
		public int extendTouch_x
		{
			// Stored and returned as plain integers; nothing here combines them with width or
			// height.
			get { return Marshal.ReadInt32( p_extendTouch_x ); }
			set { Marshal.WriteInt32( p_extendTouch_x, value ); }
		}
		public int extendTouch_y
		{
			get { return Marshal.ReadInt32( p_extendTouch_y ); }
			set { Marshal.WriteInt32( p_extendTouch_y, value ); }
		}

		//--------------------------------------------END

		public int flags
		{
			// Passed through as a raw 32-bit integer; no bit of it is interpreted here.
			get { return Marshal.ReadInt32( p_flags ); }
			set { Marshal.WriteInt32( p_flags, value ); }
		}


		#region pointers

		/// <summary>
		/// Computed once in the constructor; the wrapper neither allocates nor frees the memory
		/// these point into.
		/// </summary>
		IntPtr p_refresh;
		IntPtr p_id;
		IntPtr p_visible;
		IntPtr p_x;
		IntPtr p_y;
		IntPtr p_z;
		IntPtr p_width;
		IntPtr p_height;
		IntPtr p_offsetX;
		IntPtr p_offsetY;
		IntPtr p_totFrames;
		IntPtr p_curFrame;
		IntPtr p_alpha;
		IntPtr p_zoomX;
		IntPtr p_zoomY;
		IntPtr p_display;
		IntPtr p_overlays;
		
		//animation data				
		IntPtr p_anim_msec;
		IntPtr p_anim_x;
		IntPtr p_anim_y;
		IntPtr p_anim_width;
		IntPtr p_anim_height;
		IntPtr p_anim_offX;
		IntPtr p_anim_offY;
		IntPtr p_anim_alpha;

		//touchable borders extension for X and Y sides
		IntPtr p_extendTouch_x;
		IntPtr p_extendTouch_y;

		IntPtr p_flags;
		#endregion
	}

}
