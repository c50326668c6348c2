/*
 * Holds the marker lists of the current and the next song. Actual selects which list GetItem
 * reads, and CopyNext2Current makes the next song's markers and position current.
 */
using System.Collections;

namespace Rennoro
{
	internal class Markers
	{
		public enum SONGMK {NONE, CURRENT, NEXT}

		/// <summary>
		/// With NONE, GetItem returns null and NameCurrentMarker returns an empty string.
		/// </summary>
		SONGMK actual;

		public SONGMK Actual
		{
			get {return actual;}
			set {actual = value;}
		}

		public ArrayList markersData;
		public ArrayList markersNextData;
		public int currentPos;
		public int nextPos;
		public int currentBar;

		public Markers()
		{
			actual = SONGMK.NONE;
			currentPos = 0;
			nextPos = 0;
		}

		/// <summary>
		/// An index outside the selected list makes ArrayList throw ArgumentOutOfRangeException.
		/// </summary>
		public MARKER_EV GetItem(int i)
		{	
			if (this.actual == SONGMK.NEXT)
			{
				return (MARKER_EV) markersNextData[i];
			}
			else if (this.actual == SONGMK.CURRENT)
			{
				return (MARKER_EV) markersData[i];
			}
			else
			{
				return null;
			}

		}

		public string NameCurrentMarker 
		{
			get
			{
				// Reads the current song's list whatever Actual is (currentBar is a current-song
				// bar), and returns the last marker whose bar is at or before currentBar.
				if (actual == SONGMK.NONE)
					return "";
				for(int i=CurrentMarkers-1;i>=0;i--)
				{
					MARKER_EV mk = (MARKER_EV) markersData[i];
					// A null entry ends the search with an empty name.
					if (mk == null) 
						return "";
					else if(mk.Bar <= currentBar)
						return mk.Name;

				}
				return "";
			}
		}

		public int CurrentMarkers
		{
			get
			{
				if (markersData == null)
					return 0;
				return markersData.Count;
			}
		}


		public int NextMarkers
		{
			get
			{
				if (markersNextData == null)
					return 0;
				return markersNextData.Count;
			}
		}

		/// <summary>
		/// Stores a shallow copy, so later changes to the caller's list do not affect it, but the
		/// marker objects are shared.
		/// </summary>
		public void  LoadMarkers (ArrayList markers_data)
		{
			markersData = null;
			markersData = (ArrayList) markers_data.Clone();
		}

		public void LoadMarkersNext (ArrayList markers_data)
		{
			markersNextData = null;
			markersNextData = (ArrayList) markers_data.Clone();	
		}

		/// <summary>
		/// Works on the lists passed by reference: the first receives a shallow copy of the second,
		/// which is then emptied. nextPos moves to currentPos, and Actual becomes CURRENT.
		/// </summary>
		public void CopyNext2Current(ref ArrayList Markers, ref ArrayList Next_Markers)
		{
			Markers = (ArrayList) Next_Markers.Clone ();
			Next_Markers.Clear();
			currentPos = nextPos;
			nextPos = 0;
			actual = SONGMK.CURRENT;
		}		
	}
}
