/*
 * Draws one row of a network list: the name in the left third, a signal icon frame after it, and a
 * protection label in the right half, using the selected colours for the selected row. The row is
 * filled grey at full height, then given a background one unit shorter, so grey stays visible
 * along its bottom edge.
 */
using GUI;

namespace Rennoro
{
	class NetworkListCell : GUICursorListCell
	{
		protected uint foreColor;
		protected uint backColor;
		protected uint foreColorSel;
		protected uint backColorSel;
		
		public NetworkListCell (GUIController gCrtl)
			: base (gCrtl)
		{
			backColor = 0xFFFFFF;
			foreColor = 0x000000;
			backColorSel = 0xFFD101;
			foreColorSel = 0x000000;
		}

		public override void drawItem(object item, int y, int w, int h, uint destId, int index, bool selected, bool pointed)
		{
			NETWORK_INFO net;
			RectParam rcSSID;
			RectParam rcEncry;
			RectParam rcBkgCol;
			net = (NETWORK_INFO)item;
			TextParam txtSSID;
			TextParam txtEncry = new TextParam();
			
			txtSSID = new TextParam();
			txtSSID.font = new GL_Font("TitilliumMaps26L-750wt", 24);
			txtEncry.font = txtSSID.font;
			
			txtSSID.x = 5;
			// Centres the text vertically, e.g. h=40 with a 24-high font gives y+8.
			txtSSID.y = y + (h-txtSSID.font.height)/2;
			// One third of the width less a 5 margin on each side; w=300 gives 90.
			txtSSID.wMax = w/3 - (5+5);
			txtSSID.txt = net.SSID;
			txtSSID.align = 0;
			txtSSID.txtCol = foreColor;
			txtSSID.bkgCol = backColor;
			if (selected) {
				txtSSID.txtCol = foreColorSel;
				txtSSID.bkgCol = backColorSel;
			}
			
			GUIPanel gPower;
			PictParam pictPower;			
			gPower = Program.getWifiPowerIcon();
			pictPower = new PictParam();
			// The power reading picks which frame of the icon image is drawn.
			pictPower.srcFrame = NetworkConn.rateSignalByPower(net.power);
			pictPower.srcID = (int)gPower.getID();
			pictPower.x = w/3 + 5;
			pictPower.y = y + (h-gPower.getCurH())/2;

			txtEncry.x = w/2 + 5;
			txtEncry.y = y + (h-txtSSID.font.height)/2;
			txtEncry.wMax = w/2 - (5+5);
			// An empty Encrypt value is treated as an open network.
			if (net.Encrypt != "") {
				txtEncry.txt = "Protected " + net.Encrypt;
			}
			else {
				txtEncry.txt = "Not protected";
			}
			txtEncry.align = 0;
			txtEncry.txtCol = foreColor;
			txtEncry.bkgCol = backColor;
			if (selected) {
				txtSSID.txtCol = foreColorSel;
				txtSSID.bkgCol = backColorSel;
				txtEncry.txtCol = foreColorSel;
				txtEncry.bkgCol = backColorSel;
			}

			rcSSID = new RectParam();
			rcSSID.x = 0;
			rcSSID.y = y;
			rcSSID.w = w;
			rcSSID.h = h;
			rcSSID.color = 0xD2D2D2;
			
			rcBkgCol = new RectParam();
			rcBkgCol.x = 0;
			rcBkgCol.y = y;
			rcBkgCol.w = w;
			rcBkgCol.h = h-1;
			rcBkgCol.color = backColor;
			if (selected)
				rcBkgCol.color = backColorSel;

			// Order matters: the grey fill must come first so the shorter background and text
			// paint over it.
			controller.graphic.refillRect(destId, rcSSID);
			controller.graphic.drawTextRefillRect(destId, txtSSID, rcBkgCol);
			controller.graphic.drawTextPictRect(destId, txtEncry, pictPower);				
		}
	}

}
