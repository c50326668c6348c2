/*
 * Provides a pop-up list that a caller fills through item, cell and count setters and then shows
 * with Open at a given rectangle. A background panel and a cursor list share the same position and
 * size, and both are created hidden at construction. Open attaches the list's mouse-down handler
 * and hideComponents detaches it again. A click, or a call to enter, passes the highlighted index
 * to the commit delegate and hides the view, so callers set that delegate with setCommitDelegate
 * before opening.
 */
namespace Rennoro
{
	using System;
	using GUI;

	#region ComboboxView Delegate
	class ComboboxView : GUI.GUIView
	{
		/// <summary>
		/// Background panel placed under the list; Open moves and resizes it together with
		/// comboboxList.
		/// </summary>
		protected GUI.GUIPanel comboboxListBg;
		protected GUI.GUICursorList comboboxList;
		/// <summary>
		/// Default cell renderer, used whenever setCellType receives null; setItemDelegate writes
		/// its translate flag.
		/// </summary>
		ComboboxSimpleListCell comboboxSimpleListCell;
		protected ComboboxCommitDelegate commitDelegate;
		
		/// <summary>
		/// Upper limits in pixels for the list's width and height; Open clamps requests to them,
		/// and both widgets are first created at this size.
		/// </summary>
		int w_listMax = 300, h_listMax = 200;
		protected int comboboxCellHeight = 20;
		/// <summary>
		/// Creation position and z level; field initializers are set before initializeComponents
		/// runs from the constructor.
		/// </summary>
		protected int x0 = 0, y0 = 0, z = 2;
		protected byte display = 0;

		//-------------------------------------------------------------------------------------
		public ComboboxView(GUI.GUIController gCtrl)
			: base(gCtrl)
		{
			initializeComponents();
		}
		
		//-------------------------------------------------------------------------------------
		protected override void initializeComponents()
		{
			int x = x0;
			int y = y0;
			int zLevel = z;
			byte dsp = display;
			
			comboboxSimpleListCell = new ComboboxSimpleListCell(gui, true);

			comboboxListBg = new GUI.GUIPanel(gui);
			comboboxListBg.init(0, x, y, zLevel, w_listMax, h_listMax, dsp);

			comboboxListBg.setVisible(false);
			comboboxListBg.draw();

			comboboxList = new GUI.GUICursorList(gui, comboboxSimpleListCell, GUIScrollList.ScrollType.Vertical);
			comboboxList.setBorderSize(1, 1, 1, 1);
			comboboxList.setCellLength(comboboxCellHeight);
			comboboxList.init(0xFFFFFF, x, y, zLevel, w_listMax, h_listMax, dsp);
			// The list starts with no item source and zero items, so it shows no rows until the
			// caller fills it.
			comboboxList.setItemDelegate(null);
			comboboxList.setItemsCount(0);
			comboboxList.setVisible(false);
			comboboxList.draw();
		}

		//-------------------------------------------------------------------------------------
		protected override void showComponents()
		{
		}

		//---------------------------------------------------------------------------------
		public void setSelectedItem(int index)
		{
			comboboxList.selectItemByIndex(index);
			comboboxList.draw();
		}

		//-------------------------------------------------------------------------------------
		protected override void hideComponents()
		{
			comboboxListBg.setVisible(false);
			comboboxListBg.draw();
			
			comboboxList.setVisible(false);
			comboboxList.draw();
			
			// Removal uses a new delegate instance; C# delegate removal matches on method and
			// target, so this undoes the subscription made in Open.
			comboboxList.disableMouseDownEvent();
			comboboxList.OnMouseDown -= new GUIBase.MouseDownEventHandler(comboboxList_OnMouseDown);
		}

		//---------------------------------------------------------------------------------
		public void clear()
		{
			comboboxList.clear();
		}

		//-------------------------------------------------------------------------------------
		public void setCellType(GUI.GUICursorListCell comboboxListCell)
		{
			// A null argument restores the simple cell created in initializeComponents.
			if (comboboxListCell != null) {
				comboboxList.setCellType(comboboxListCell);
			}
			else {
				comboboxList.setCellType(comboboxSimpleListCell);
			}
		}

		//-------------------------------------------------------------------------------------
		public void setItemDelegate(GUI.ListItemDelegate comboboxItemDelegate, bool t)
		{
			// The flag is stored on the default cell even when another cell type is active, so it
			// only affects rows drawn by that cell.
			comboboxSimpleListCell.translate = t;
			comboboxList.setItemDelegate(comboboxItemDelegate);
		}

		//-------------------------------------------------------------------------------------
		public void setCellLengthDelegate(GUI.ListCellLengthDelegate comboboxCellLengthDelegate)
		{
			comboboxList.setCellLengthDelegate(comboboxCellLengthDelegate);
		}

		//-------------------------------------------------------------------------------------
		public void setItemCount(int comboboxItemCount)
		{
			comboboxList.setItemsCount(comboboxItemCount);
		}

		/// <summary>
		/// Alias of setItemCount.
		/// </summary>
		public void setItemsCount(int comboboxItemCount)
		{
			setItemCount(comboboxItemCount);
		}

		//-------------------------------------------------------------------------------------

		public void setCommitDelegate(ComboboxCommitDelegate deleg)
		{
			commitDelegate = deleg;
		}

		//-------------------------------------------------------------------------------------
		public void Open(int x, int y, int w, int h, int currPos)
		{
			// Opening while already visible first hides the list; if the new position equals the
			// current one the call stops there, so a second Open at the same spot acts as a close.
			// A different position reopens the list at the new place.
			if (isVisible())
			{
				Hide();
				if (x == comboboxListBg.getPosX() && y == comboboxListBg.getPosY())
					return;
			}


			// Subscribed on each open; hideComponents removes this subscription.
			comboboxList.enableMouseDownEvent();
			comboboxList.OnMouseDown += new GUIBase.MouseDownEventHandler(comboboxList_OnMouseDown);

			// Example: a request of w 400 and h 41 gives a 300 by 41 list.
			if (w > w_listMax)
				w = w_listMax;

			if (h > h_listMax)
				h = h_listMax;

			comboboxListBg.setPos(x, y);
			comboboxList.setPos(x, y);
			comboboxListBg.setSize(w, h);
			comboboxList.setSize(w, h);

			comboboxListBg.setVisible(true);
			comboboxList.setVisible(true);
			
			comboboxListBg.draw();
			
			// currPos is both the row scrolled into view and the row highlighted, for instance the
			// current setting's index.
			comboboxList.scrollToItem(currPos);
			comboboxList.selectItemByIndex(currPos);
			comboboxList.setFocus();

			Show();
		}
		
		//-------------------------------------------------------------------------------------
		public virtual void enter()
		{
			// Reports the highlighted row's index to the delegate set by setCommitDelegate, then
			// closes the list.
			commitDelegate.Invoke(comboboxList.getSelectedItemIndex());
			Hide();
		}
		
		//-------------------------------------------------------------------------------------
		public void scroll(int val)
		{
			// Negative values move the cursor back one row; zero or positive values move it
			// forward one row.
			if (val < 0)
				comboboxList.moveCursorBkw();
			else
				comboboxList.moveCursorFrw();
		}
		
		//---------------------------------------------------------------------------------
		private void comboboxList_OnMouseDown(object sender, int x, int y)
		{
			// A click anywhere on the list commits whichever row is highlighted at that moment.
			int index = comboboxList.getSelectedItemIndex();
			enter();
		}
	}

	#endregion
	//---------------------------------------------------------------------------------
}
