using System;
using System.Drawing;

using Rennoro;

namespace GUI
{
    /// <summary>
    /// Implementación de GUIListCell que fija unos estilos
    /// y adapta el pintado de los elementos de la lista para
    /// su uso en karaoke
    /// </summary>
    class GUIListCellKaraokeEdit : GUICursorListCell
    {
        //tipografía
        public GL_Font font;

        //colores de fondo no seleccionado
        public uint backColor;
        public uint textColor;


        //colores de fondo seleccionado
        public uint selectBackColor;
        public uint selectTextColor;

        //alineación del texto
        public int textAlignH;

        //texto de una palabra lo convertimos en seleccionado
        public uint backColorHighlight;
        public uint textColorHighlight;


        //contructor
        public GUIListCellKaraokeEdit(GUIController gCrtl) : base(gCrtl)
        {
            //fija colores por defecto
            backColor = 0x000000;
            textColor = 0xFFFFFF;

            //tipografía por defecto
             font = new GL_Font("Trebuchet MS",48,true);

             // ToArgb includes a full alpha byte (0xFF000000 for black), unlike the plain 0xRRGGBB
             // literals used for the other colours.
             backColorHighlight = (uint) System.Drawing.Color.Black.ToArgb();
             textColorHighlight = 0x0000FF;

             //parte izquierda
             textAlignH = 0;
        }

        //para dibujar una c
        public override void drawItem(object item, int y, int w, int h, uint destId, int index)
        {
            // The item must be a string or the cast throws. With zero cut point and offsets, the
            // text is drawn on one line with no selection or sung styling.
            drawItem((string)item, y, w, h, destId, index,0,0,0);
        }

        //para dibujar una c
        public override void drawItem(object item, int y, int w, int h, uint destId, int index,bool pointed,bool selected)
        {
            // The item must be a KAR_TIMES or the cast throws. Zero cut point and offsets give a
            // one-line cell starting at x = 5.
            drawItem((Rennoro.Lyrics.KAR_TIMES)item, y, w, h, destId, index, 0, 0, 0,pointed,selected);
        }


        //dibuja un item simple
        public void drawItem(Rennoro.Lyrics.KAR_TIMES kt,int y, int w, int h, uint destId, int index,int cutPoint,int x0,int x1,bool pointed,bool selected)
        {
            //recupera el texto del elemento
             string text = kt.text;
             string time = kt.time;

            //fondo no seleccionado x,y,w,h siempre será nuestro parámetro de entrada
            RectParam rect;
            rect.x = 0;

            rect.y = y;
            rect.w = w;
            // The fill stops 2 pixels short so the separator line drawn later at y + h - 2 fills
            // the gap without being painted over.
            rect.h = h - 2;

            //fija color fondo según la selección
            if (selected == true)
            {
                rect.color = selectBackColor;
            }
            else
            {
                rect.color = backColor;
            }

              //preparamos el texto que será centrado
             string part, part2;

             //texto a mostrar sobre fondo de color simple

             //para dibujar algo a medias
             if (cutPoint > 0)
             {
                 // The cut point splits the text into two display lines and must not exceed the
                 // text length, or Substring throws. For example, "hello world" with cutPoint 6
                 // gives "hello" and "world".
                 part = text.Substring(0, cutPoint).Trim();
                 part2 = text.Substring(cutPoint).Trim();

                 //dibujamos la parte 1
                 TextParam txt1;
                 txt1.x = x0+5;
                 txt1.y = y + 5;
                 txt1.wMax = w;
                 txt1.txt = part;
                 txt1.align = GraphicLib.TEXT_ALIGN_LEFT;

                 //fija color texto según la selección
                 if (selected == true)
                 {
                     txt1.txtCol = selectTextColor;
                     txt1.bkgCol = selectBackColor;
                 }
                 else
                 {
                     //si está en modo punteado el texto 1 ha sido cantado
                     if (pointed==true) 
                         txt1.txtCol = textColorHighlight;
                     else
                         txt1.txtCol = textColor;
                     txt1.bkgCol = backColor;
                 }
                 txt1.font = font;
                 

                 //segunda parte del texto
                 TextParam txt2;
                 txt2.x = x1+5;
                 // The second line starts halfway down the cell, so the cell height must fit two
                 // rows of the font.
                 txt2.y = y + (h / 2) + 5;
                 txt2.wMax = w;
                 txt2.txt = part2;
                 txt2.align = GraphicLib.TEXT_ALIGN_LEFT;

                 //fija color texto según la selección
                 if (selected == true)
                 {
                     txt2.txtCol = selectTextColor;
                     txt2.bkgCol = selectBackColor;
                 }
                 else
                 {
                     //si está en modo punteado el texto 1 ha sido cantado
                     if (pointed == true)
                         txt2.txtCol = textColorHighlight;
                     else
                         txt2.txtCol = textColor;

                     txt2.bkgCol = backColor;
                 }
                 txt2.font = font;

                 //dibujo rectángulo+texto superior
                  controller.graphic.drawTextRefillRect(destId, txt1, rect);

                  //dibuja rectangulos separadores
                  rect.x = 0; rect.y = y+h-2; rect.w = w; rect.h = 2; rect.color = GraphicLib.RGB(27, 24, 54);
                  controller.graphic.refillRect(destId, rect);

                  //dibujo texto 2
                  controller.graphic.drawText(destId, txt2);

             }//if cutPoint
             else //dibujar normal
             {

                 //texto dibujado
                 TextParam txt;
                 txt.x = x0 + 5;
                 txt.y = y + 5;

                 txt.wMax = w;
                 txt.txt = text;
                 txt.align = GraphicLib.TEXT_ALIGN_LEFT;

                 //fija color texto según la selección
                 if (selected == true)
                 {
                     txt.txtCol = selectTextColor;
                     txt.bkgCol = selectBackColor;
                 }
                 else
                 {
                     //si está en modo punteado el texto 1 ha sido cantado
                     if (pointed == true)
                         txt.txtCol = textColorHighlight;
                     else
                         txt.txtCol = textColor;

                     txt.bkgCol = backColor;
                 }
                 txt.font = font;


                 //dibujo rectángulo+texto superior
                 //dibuja de una sola vez relleno + texto completo
                 controller.graphic.drawTextRefillRect(destId, txt, rect);

                 //dibuja rectangulos separadores
                  rect.x = 0; rect.y=y+h-2;rect.w = w;rect.h = 2;rect.color = GraphicLib.RGB(27, 24, 54);
                  controller.graphic.refillRect(destId, rect);

             }//else dibujar normal

                  //dibuja el tiempo asociado a la palabra
                  rect.x = w - 115; rect.y = y; rect.w = 2; rect.h = h; rect.color = GraphicLib.RGB(27, 24, 54);
                  controller.graphic.refillRect(destId, rect);

                  TextParam ct;
                  // "not sync" is placed further right than a real time. Both are right-aligned
                  // within a 113-pixel width.
                  if (time.Equals("not sync"))
                      ct.x = w-58;
                  else
                      ct.x = w-68;

                      ct.y = y+5;
                  ct.wMax = 113;
                  ct.txt = time;
                  ct.align = GraphicLib.TEXT_ALIGN_RIGHT;

                  if(selected == true)
                  {
                      ct.txtCol = selectTextColor;
                      ct.bkgCol = selectBackColor;
                  }
                  else
                  {
                      //para que en las columnas de la izquierda el tiempo
                      //se dibuje siempre resaltado "una parte cantada"
                      if (pointed == true || cutPoint > 0)
                          ct.txtCol = textColorHighlight;
                      else
                          ct.txtCol = textColor;

                    
                      ct.bkgCol = backColor;
                  }
                  ct.font = font;
                  // The time column is refilled after the lyric text. That text has wMax = w, so
                  // anything it drew under the column is cleared before the time is written.
                  rect.x = w - 113; rect.y = y; rect.w = 113; rect.h = h-2;
                  if (selected == true)
                  {
                      rect.color = selectBackColor;
                  }
                  else
                  {
                      rect.color = backColor;
                  }
                  //vuelca de una vez el relleno y el tiempo
                  controller.graphic.drawTextRefillRect(destId, ct, rect);

        }

        //dibuja un item simple
        public void drawItem(string text, int y, int w, int h, uint destId, int index,int cutPoint,int x0,int x1)
        {
            
            
            //fondo no seleccionado x,y,w,h siempre será nuestro parámetro de entrada
            RectParam rect;
            // This overload has no selection or pointed state and always uses the normal colours.
            rect.x = 0;

            rect.y = y;
            rect.w = w;
            rect.h = h-2;

            rect.color = backColor;

            //preparamos el texto que será centrado
            string part,part2;

            //texto a mostrar sobre fondo de color simple

            //para dibujar algo a medias
            if (cutPoint > 0)
            {
                part = text.Substring(0, cutPoint).Trim();
                part2 = text.Substring(cutPoint).Trim();

                //dibujamos la parte 1
                TextParam txt1;
                txt1.x = x0+5;
                txt1.y = y + 5;
                txt1.wMax = w;
                txt1.txt = part;
                txt1.align = GraphicLib.TEXT_ALIGN_LEFT;

                //fija color texto según la selección
                    txt1.txtCol = textColor;
                    txt1.bkgCol = backColor;

                txt1.font = font;
                //segunda parte del texto
                TextParam txt2;
                txt2.x = x1+5;
                // The second line here is placed at exactly half the height, without the 5-pixel
                // offset used in the other overload.
                txt2.y = y + (h / 2);
                txt2.wMax = w;
                txt2.txt = part2;
                txt2.align = GraphicLib.TEXT_ALIGN_LEFT;

                //fija color texto según la selección
                    txt2.txtCol = textColor;
                    txt2.bkgCol = backColor;

                txt2.font = font;
                
                //dibujo rectángulo+texto superior
                controller.graphic.drawTextRefillRect(destId, txt1, rect);

                //dibujo texto 2
                controller.graphic.drawText(destId, txt2);

                rect.x = 0; rect.y = y + h - 2; rect.w = w; rect.h = 2;rect.color =  GraphicLib.RGB(27,24,54);
                controller.graphic.refillRect(destId, rect);
            }
            else //dibujar normal
            {
               TextParam txt;
                txt.x = x0+5;
                txt.y = y + 5;
                txt.wMax = w;
                txt.txt = text;
                txt.align = GraphicLib.TEXT_ALIGN_LEFT;

                //fija color texto según la selección
                   txt.txtCol = textColor;
                    txt.bkgCol = backColor;
                txt.font = font;

                //dibujo rectángulo+texto superior
                controller.graphic.drawTextRefillRect(destId,txt, rect);

                rect.x = 0; rect.y = y + h - 2; rect.w = w; rect.h = 2; rect.color = GraphicLib.RGB(27, 24, 54);
                controller.graphic.refillRect(destId, rect);
            }

              
        }

        //dibuja un item a medias
        public void highlight(string text, int y, int w, int h, uint destId, int cutPoint,int x0,int x1,int hlPoint)
        {
            //preparamos las dos partes del texto
            string part, part2;
            string word;

            int hlX, hlY;

            //texto mitad
            if (cutPoint > 0)
            {
                part = text.Substring(0, cutPoint); //todo el texto del primera línea
                part2 = text.Substring(cutPoint);   //parte de la segunda línea

                word = ""; 
                hlX = 0; hlY = 0;
                // hlPoint is a character count from the start of the whole text. Values up to the
                // cut point fall on the first line.
                if (hlPoint <= cutPoint) //punto pedido pertence parte del primer texto
                {
                    word = part.Substring(0, hlPoint).Trim();
                    hlX = x0+5;
                    hlY = y + 5;
                }
                else
                {
                    // The offset is moved onto the second line. For example, with cutPoint 6 and
                    // hlPoint 9, the first 3 characters of the second part are highlighted.
                    // hlPoint beyond the text length makes Substring throw.
                    word = part2.Substring(0, hlPoint - part.Length).Trim();
                    hlX = x1 + 5;
                    hlY = y + (h / 2) +5;
                }

                //pinta segmento del texto
                TextParam hlTxt;
                hlTxt.x = hlX;

                hlTxt.y = hlY;
                hlTxt.wMax = w;
                hlTxt.txt = word;
                hlTxt.align = GraphicLib.TEXT_ALIGN_LEFT;

                //color resaltado cantada x el usuario
                hlTxt.txtCol = textColorHighlight;
                hlTxt.bkgCol = backColorHighlight;
                
                hlTxt.font = font;

                controller.graphic.drawText(destId, hlTxt);

            }//if cutPoint
            else //texto en una línea
            {
                //pinta segmento del texto
                TextParam hlTxt;
                hlTxt.x = x0+5;

                hlTxt.y = y+5;
                hlTxt.wMax = w;
                // hlPoint must not exceed the text length. Unlike the two-line branch, the segment
                // is not trimmed.
                hlTxt.txt =  text.Substring(0,hlPoint);
                hlTxt.align = GraphicLib.TEXT_ALIGN_LEFT;

                //color resaltado cantada x el usuario
                hlTxt.txtCol =textColorHighlight;
                hlTxt.bkgCol = backColorHighlight;
                hlTxt.font = font;

                controller.graphic.drawText(destId, hlTxt);

            }
        }

        //refresca el resaltado del tiempo, por si el usuario lo ha modificado
        //está el resaltado mientras está en modo punteo
        public void highlightTime(string time, int y, int w, int h, uint destId)
        {
            //normalmente muestra el tiempo de la palabra
              //repintamos por si lo ha cambiado el usuario
                  TextParam ct;
                  // This uses the same x position as a synced time in drawItem, so the redrawn
                  // value lands over the old one.
                  ct.x = w - 68;
                  ct.y = y + 5;
                  ct.wMax = 113;
                  ct.txt = time;
                  ct.align = GraphicLib.TEXT_ALIGN_RIGHT;

                    ct.txtCol = textColorHighlight;
                    ct.bkgCol = backColor;
                 
                  ct.font = font;

                  //borramos el tiempo completo m,s,l
                  RectParam rect;
                  // The whole column is cleared first so a shorter new time leaves no digits of
                  // the old one behind.
                  rect.x = w - 113; rect.y = y; rect.w = 113; rect.h = h - 2;
                  rect.color = backColor;
                 
                  //vuelca de una vez el relleno  y el tiempo
                  controller.graphic.drawTextRefillRect(destId, ct, rect);
                 
        }
    }
}
