#define LOG_LISTBOX_ANIMATION 


namespace GUI
{
    /// <summary>
    /// serve per definire come vengono disegnati gli elementi
    /// nella lista
    /// </summary>
	abstract class GUIListCell
	{
		/// <summary>
		/// The drawing target shared by all cell types.
		/// </summary>
		protected GUIController controller;

        // metodo da definire per disegnare efficacemente
        // l'item col metodo grafico del controller
		abstract public void drawItem(object item, int pos, int w, int h, uint destId, int index);

		public GUIListCell(GUIController gCtrl)
		{
			controller = gCtrl;
		}


	}

    abstract class GUICursorListCell : GUIListCell
    {
        /// <summary>
        /// Variant with cursor state: selected changes the colours, and pointed adds a marker.
        /// </summary>
        abstract public void drawItem(object item, int y, int w, int h, uint destId, int index, bool selected, bool pointed);

        public GUICursorListCell(GUIController gCtrl) : base(gCtrl)
        {
        }

        /// <summary>
        /// Plain calls draw the cell neither selected nor pointed.
        /// </summary>
        override public void drawItem(object item, int y, int w, int h, uint destId, int index)
        {
            drawItem(item, y, w, h, destId, index, false, false);
        }
    }
}
