/*
 * Keeps the lyric rows and syllable timing events of one song and drives a main karaoke view, an
 * optional second view (only when Program.UseTV) and an optional edit view from a playback clock.
 * LoadRows fills parallel per-row lists of text and time strings and puts one placeholder syllable
 * per row into karColor; LoadSyl then swaps in the real syllable events. During playback
 * updateKaraokeTime or updateKaraokeTick calls updateKaraoke, which moves currKarColPos through
 * karColor, highlights and scrolls the views, and calls Seek when the clock jumps. In MIDI mode
 * the time strings come from getBarBeat over the buffer given to setBufferBarBeat; in mp3 mode
 * ticks are hundredths of a second. SetViewLists must run before LoadRows, Draw or Clear, which
 * call the main view without a null check.
 */
namespace Rennoro
{
    using System;
	using System.Threading;
    using System.Collections;

    using GUI;

  internal class Lyrics
  {
    /// <summary>
    /// Pairs a row's time string with its text; timeRowAtIndex2 builds one on demand for the edit
    /// view.
    /// </summary>
    public struct KAR_TIMES
    {
      public String time, text;
    }

    /// <summary>
    /// Index into karColor of the next syllable to highlight; updateKaraoke advances it, and Seek,
    /// Draw(row), changeRow (with jump), Clear and toBegin set it.
    /// </summary>
    private int currKarColPos = 0;
    private GUIKaraoke karaoke;
    private GUIKaraoke karaoke2;

    private GUIKaraokeEdit karaokeEdit;

    /// <summary>
    /// The TEXT_EV list given to LoadRows; getRow and Seek read its ticks, and Draw skips drawing
    /// while it is null or empty.
    /// </summary>
    private ArrayList textLines;
    /// <summary>
    /// karTextLines and karTimeLines hold one entry per row, indexed by row number; karColor holds
    /// SYL_EV entries in row order, possibly several per row.
    /// </summary>
    private ArrayList karTextLines, karTimeLines, karColor;
	public bool Suspend = false;
    public bool Stop = true, isMp3 = false, rowByRow = false;
	private Thread tIn, t , tvIn , tv;

    private int indexTickPosition = 0;
    private BarPositions[] bufferBarBeat;
    private int bpm = 0, Tpqn = 0;
    /// <summary>
    /// diff is the clock jump that triggers a Seek, ant is a lead taken off each syllable tick so
    /// it lights a little early, and nTickPause is the gap between syllables above which the views
    /// are told to pause; diff of 0 makes updateKaraoke recompute the MIDI values.
    /// </summary>
    private UInt32 diff = 1000, ant = 0, nTickPause = 100;

    public int lastLocalTime = 0;

    /// <summary>
    /// Tempo adjustment for mp3 playback: dv is the requested value, dvTmp the one last applied,
    /// delta the offset that keeps the scaled position continuous.
    /// </summary>
    private double dv = 0.0;
    private double dvTmp = 0.0;
    private double delta;

    private int time;
    private int tpqn;

    private Object textRowAtIndex(int i)
    {
      return karTextLines[i];
    }

    private Object timeRowAtIndex(int i)
    {
      return karTimeLines[i];
    }

    /// <summary>
    /// Both casts expect strings at index i in the two parallel lists.
    /// </summary>
    private Object timeRowAtIndex2(int i)
    {
      return new KAR_TIMES { time = (String)karTimeLines[i], text = (String)karTextLines[i] };
    }

    /// <summary>
    /// Starts at the cached indexTickPosition, falling back to entry 0 when the cache is out of
    /// range or already past the tick, so rising ticks are cheap. The found entry's Fraz is
    /// overwritten in the buffer itself with the 1-based sixteenth-note count after that entry:
    /// with tpqn 480, entry Tick 960 and tick 1200, (240 / 480 * 4) + 1 = 3. A buffer must have
    /// been set before this is called.
    /// </summary>
    public BarPositions getBarBeat(UInt32 tick, int tpqn)
    {
      if (this.indexTickPosition >= 0)
      {
        if (this.indexTickPosition >= bufferBarBeat.Length)
        {
          this.indexTickPosition = 0;
        }

        if (this.bufferBarBeat[this.indexTickPosition].Tick > tick)
        {
          this.indexTickPosition = 0;
        }

        // The scan picks the last entry whose Tick is not above the given tick; if no later entry
        // exists the last entry is taken.
        int from = this.indexTickPosition;
        this.indexTickPosition = this.bufferBarBeat.Length - 1;
        for (int j = from; j < this.bufferBarBeat.Length; ++j)
        {
          if (this.bufferBarBeat[j].Tick > tick)
          {
            // A tick below the first scanned entry gives j - 1; when j is 0 this is clamped to
            // entry 0.
            this.indexTickPosition = j - 1;
            if (this.indexTickPosition >= 0)
              break;

            this.indexTickPosition = 0;
            break;
          }
        }

        // Only reachable for entry 0 when the tick lies before it; the fraction is then fixed at
        // 1.
        if (tick < this.bufferBarBeat[this.indexTickPosition].Tick)
        {
          this.bufferBarBeat[this.indexTickPosition].Fraz = 1;
        }
        else
        {
          this.bufferBarBeat[this.indexTickPosition].Fraz = (int)(((double)tick - (double)this.bufferBarBeat[this.indexTickPosition].Tick) / tpqn * 4.0) + 1;
        }

        return this.bufferBarBeat[this.indexTickPosition];
      }
      return new BarPositions();
    }

    public void setBufferBarBeat(BarPositions[] b)
    {
      if (Program.headerForm != null) Program.headerForm.setBufferBarBeat(b);
      this.bufferBarBeat = b;
    }

    /// <summary>
    /// No views exist yet, so ResetTime here only zeroes the time and the bar/beat cache.
    /// </summary>
    public Lyrics()
    {
      karTextLines = new ArrayList();
      karTimeLines = new ArrayList();
      karColor = new ArrayList();
      ResetTime();
      Stop = true;
    }

    /// <summary>
    /// Both views pull row text through textRowAtIndex, so they read karTextLines directly. The
    /// second view's fade mode is on when Setup.tvKaraokeMode is 1. The edit view is dropped here,
    /// so SetViewListsEdit has to follow if one is wanted.
    /// </summary>
    public void SetViewLists(GUIKaraoke kar1, GUIKaraoke kar2)
    {
      karaoke = kar1;

      if (karaoke != null) karaoke.setItemDelegate(new ListItemDelegate(textRowAtIndex));

      if (Program.UseTV)
      {
          karaoke2 = kar2;
          karaoke2.setFadeMode(Setup.tvKaraokeMode == 1, false);
          if (karaoke2 != null) karaoke2.setItemDelegate(new ListItemDelegate(textRowAtIndex));
      }

      this.karaokeEdit = null;
    }

    public void SetViewListsEdit(GUIKaraokeEdit kar1)
    {
      this.karaokeEdit = kar1;

      if (this.karaokeEdit != null) this.karaokeEdit.setItemDelegate(new ListItemDelegate(timeRowAtIndex2));
    }

    public void ResetTime()
    {
      if (this.karaoke != null) this.karaoke.reset();
      if (this.karaokeEdit != null) this.karaokeEdit.reset();
      if (this.karaoke2 != null) this.karaoke2.reset();

      this.time = 0;
      this.indexTickPosition = 0;
    }

    /// <summary>
    /// Appends to the lists without clearing them, so Clear should run before loading a new song.
    /// Each row gets one placeholder syllable with offset 0x7F and the row's own tick.
    /// </summary>
    public void LoadRows(ArrayList TextLines, int tpqnExt)
    {
      textLines = TextLines;
      lastLocalTime = 0;

      // Zero makes the next updateKaraoke recompute the jump threshold.
      this.diff = 0;
      tpqn = tpqnExt;

      short row = 0;

      foreach (TEXT_EV tev in TextLines)
      {
        karTextLines.Add(tev.Text);

        SYL_EV sev = new SYL_EV();
        sev.Tick = tev.Tick;
        sev.offset = 0x7F;
        sev.row = row;
        karColor.Add(sev);

        // A tick of UInt32.MaxValue marks a row with no timing, shown as "not sync".
        if (tev.Tick < UInt32.MaxValue)
        {
          if (isMp3)
          {
            string s, ss, sm;
            UInt32 sec, msec, min;

            // Tick 12345 gives sec = 123 % 60 = 3, msec = 45 / 10 = 4, min = 123 / 60 = 2, shown
            // as "2:03.4".
            sec = (tev.Tick / 100) % 60;
            msec = (tev.Tick % 100) / 10;
            min = (tev.Tick / 100) / 60;
            s = "" + sec;
            sm = "" + msec;
            ss = "" + min;
            if (sec < 10) s = "0" + s;

            karTimeLines.Add(ss + ":" + s + "." + sm);
          }
          else
          {
            BarPositions bBeat = getBarBeat(tev.Tick, tpqn);
            // Bar and beat are shown 1-based; Fraz is already 1-based.
            karTimeLines.Add(bBeat.Bar + 1 + "." + (bBeat.Beat + 1) + "." + bBeat.Fraz);
          }
        }
        else
        {
          karTimeLines.Add("not sync");
        }

        row++;
      }

      karaoke.setItemsCount(karTextLines.Count);
      if (this.karaokeEdit != null) this.karaokeEdit.setItemsCount(karTextLines.Count);
      if (this.karaoke2 != null) this.karaoke2.setItemsCount(karTextLines.Count);
    }

    public void resetDeltaBpmMp3()
    {
      dv = 0;
    }

    /// <summary>
    /// Each unit of val adds 0.5 / 64, so val 64 raises dv by 0.5; updateKaraoke applies it as the
    /// factor dv / (dv + 1).
    /// </summary>
    public void changeBpmMp3(int val)
    {
      dv = dv + (0.5 * val / 64);
    }

    /// <summary>
    /// The fades run on their own threads; fadeKaraokeIn and waitFade join these threads, so a fade
    /// in never starts before the fade out ends.
    /// </summary>
    public void fadeKaraokeOut()
    {
		tIn = new Thread(karaoke.fadeOut);
        if ( Program.UseTV) tvIn = new Thread(Program.tvOutView.fadeOut);
		tIn.Start();
        if (Program.UseTV) tvIn.Start();
	}

    public void fadeKaraokeIn()
    {
		if (tIn != null) tIn.Join();
      
		if (Program.UseTV && tvIn != null) tvIn.Join();

		t = new Thread(karaoke.fadeIn);
        t.Start();
        if (Program.UseTV)
        {
            tv = new Thread(Program.tvOutView.fadeIn);
            tv.Start();
        }

	}

    public void waitFade()
    {
		if (tIn != null)
        {
            tIn.Join();
            if (Program.UseTV) tvIn.Join();
        }
	}


    /// <summary>
    /// Scans karColor from the end, keeps the last entry of the row (replaced by karSyl) and
    /// removes the row's other entries, stopping at the first entry of an earlier row since
    /// karColor is in row order. k follows the kept entry as removals shift it: entries at 4, 5 and
    /// 6 leave k at 4. The edit view is called without a null check, so it must be set.
    /// </summary>
    public void changeRow(int row, SYL_EV karSyl, TEXT_EV karTxt, bool jump)
    {
      karTextLines[row] = karTxt.Text;

      int k = 0;
      bool isFinded = false;
      for (int i = karColor.Count - 1; i >= 0; i--)
      {
        if (((SYL_EV)karColor[i]).row == row)
        {
          if (!isFinded)
          {
            karColor[i] = karSyl;
            isFinded = true;
            k = i;
            if (isMp3)
            {
              string s, ss, sm;
              UInt32 sec, msec, min;

              sec = (karSyl.Tick / 100) % 60;
              msec = (karSyl.Tick % 100) / 10;
              min = (karSyl.Tick / 100) / 60;
              s = "" + sec;
              sm = "" + msec;
              ss = "" + min;
              if (sec < 10) s = "0" + s;
              karTimeLines[row] = ss + ":" + s + "." + sm;
            }
            else
            {
              BarPositions bBeat = getBarBeat(karSyl.Tick, tpqn);
              karTimeLines[row] = bBeat.Bar + 1 + "." + (bBeat.Beat + 1) + "." + bBeat.Fraz;
            }

            this.karaokeEdit.refreshItem(row);
          }
          else
          {
            ((ArrayList)karColor).RemoveAt(i);
            k--;
          }
        }
        else
        {
          if (((SYL_EV)karColor[i]).row < row) break;
        }
      }

      if (jump) currKarColPos = k;

      if (karaoke2 != null) karaoke2.autoScrollText(1);
    }

    public void changeTextRow(int row, TEXT_EV karTxt)
    {
      karTextLines[row] = karTxt.Text;
      this.karaoke.refresh(true);
      if (this.karaokeEdit != null) this.karaokeEdit.refresh(true);
    }

    /// <summary>
    /// Removes the row from both parallel lists and its syllables from karColor, then renumbers
    /// syllables of later rows down by one.
    /// </summary>
    public void deleteRow(int row)
    {

      karTextLines.RemoveAt(row);
      karTimeLines.RemoveAt(row);

      for (int i = karColor.Count - 1; i >= 0; i--)
      {

        if (((SYL_EV)karColor[i]).row == row)
        {
          karColor.RemoveAt(i);
          continue;
        }

        if (((SYL_EV)karColor[i]).row > row)
        {
          SYL_EV sev = (SYL_EV)karColor[i];
          sev.row = (short)(((SYL_EV)karColor[i]).row - 1);
          karColor[i] = sev;
        }
      }

      karaoke.setItemsCount(karTextLines.Count);
      karaoke.refresh(true);

      // Row 0 is raised to 1 so that row - 1 below is never negative.
      if (row == 0) row = 1;

      if (this.karaokeEdit != null)
      {
        this.karaokeEdit.setItemsCount(karTextLines.Count);
        this.karaokeEdit.refresh(true);
        if (this.karaokeEdit.getLastVisibleIndex() >= karTextLines.Count - 1)
        {
          this.karaokeEdit.scrollToItem(row - 1);
        }
        this.karaokeEdit.selectItemByIndex(row);
      }

      if (this.karaoke2 != null)
      {
        this.karaoke2.setItemsCount(karTextLines.Count);
        this.karaoke2.refresh(true);
      }
    }

    /// <summary>
    /// Rebuilds karColor from SylEvents, expected in ascending row order. Rows the events skip keep
    /// the old entry at the same index, which matches the one-per-row list LoadRows makes: with old
    /// rows 0 to 4 and events for rows 0 and 3, the result is event 0, old 1, old 2, event 3, old
    /// 4.
    /// </summary>
    public void LoadSyl(ArrayList SylEvents, int tpqnExt)
    {
      String s, ss, sm;
      UInt32 sec, msec, min;
      int oldrow = -1;

      tpqn = tpqnExt;

      lastLocalTime = 0;
      this.diff = 0;
      delta = 0.0;

      karaoke.reset();
      if (karaoke2 != null) karaoke2.reset();

      ArrayList oldk = (ArrayList)karColor.Clone();

      karColor.Clear();

      foreach (SYL_EV sev in SylEvents)
      {
        if (sev.row > oldrow + 1)
        {
		  for (int i = oldrow + 1; i < sev.row; i++)
          {
			  karColor.Add(oldk[i]);
		  }
        }

        karColor.Add(sev);

        // Only the first event of a row updates its time string, and only when that row has one.
        if (sev.row > oldrow && karTimeLines.Count > sev.row)
        {
          if (sev.Tick < UInt32.MaxValue)
          {
            if (isMp3)
            {
              sec = (sev.Tick / 100) % 60;
              msec = (sev.Tick % 100) / 10;
              min = (sev.Tick / 100) / 60;
              s = "" + sec;
              sm = "" + msec;
              ss = "" + min;
              if (sec < 10) s = "0" + s;

              karTimeLines[sev.row] = ss + ":" + s + "." + sm;
            }
            else
            {
              if (sev.row < karTimeLines.Count)
              {
                BarPositions bBeat = getBarBeat(sev.Tick, tpqn);
                karTimeLines[sev.row] = (bBeat.Bar + 1) + "." + (bBeat.Beat + 1) + "." + bBeat.Fraz;
              }
            }
          }
          else
          {
            karTimeLines[sev.row] = "not sync";
          }
        }
        oldrow = sev.row;
      }

      // Rows after the last event keep their old entries.
      if (oldk.Count > oldrow + 1)
      {
		  for (int i = oldrow + 1; i < oldk.Count; i++)
          {
			  karColor.Add(oldk[i]);
		  }
      }

      karaoke.setItemsCount((int)karTextLines.Count);

      if (this.karaokeEdit != null) this.karaokeEdit.setItemsCount(karTextLines.Count);
      if (this.karaoke2 != null) this.karaoke2.setItemsCount(karTextLines.Count);
    }

    public void setPause(UInt32 ntp)
    {
      this.nTickPause = ntp;
    }

    public void Draw()
    {
      if (textLines != null && textLines.Count > 0)
      {
        karaoke.draw();

        if (karaokeEdit != null) karaokeEdit.draw();

        if (karaoke2 != null) karaoke2.draw();
      }
    }

    /// <summary>
    /// Marks every row before the given one as fully sung (offset 127), then sets currKarColPos to
    /// the first syllable at or past that row. Each pause flag is set when the gap to the next
    /// syllable exceeds nTickPause.
    /// </summary>
    public void Draw(int row)
    {
      karaoke.draw(row);

      int cnt = 0;
      bool needPause = false;
      bool nextIsNewRow = false;

      for (int i = 0; i < karColor.Count; i++)
      {
        if (((SYL_EV)karColor[i]).row != cnt)
        {
          if (i == karColor.Count - 1)
            needPause = false;
          else
            if (((SYL_EV)karColor[i + 1]).Tick - ((SYL_EV)karColor[i]).Tick > nTickPause)
              needPause = true;

            if (i == karColor.Count - 1)
              nextIsNewRow = false;
            else
              if (((SYL_EV)karColor[i + 1]).row > ((SYL_EV)karColor[i]).row)
                nextIsNewRow = true;

          karaoke.highlightText(cnt, 127, needPause, nextIsNewRow, false);
          if (this.karaoke2 != null) karaoke2.highlightText(cnt, 127, needPause, nextIsNewRow, false);
          needPause = false;
          nextIsNewRow = false;
          if (this.karaokeEdit != null) karaokeEdit.highlightText(cnt, 127);
          cnt++;
        }

        if (((SYL_EV)karColor[i]).row >= row)
        {
          currKarColPos = i;
          break;
        }
      }

      if (karaokeEdit != null) karaokeEdit.draw(row);

      if (karaoke2 != null) karaoke2.draw(row);
    }

    /// <summary>
    /// Starts at the row of the current syllable, or of the last one when past the end, and steps
    /// back while the previous row's text starts after the tick; an empty syllable list gives 0.
    /// </summary>
    public int getRow(UInt32 tick)
    {
      if (karColor.Count == 0) return 0;

      SYL_EV sev;

      int cRow;

      if (currKarColPos < karColor.Count)
      {
        sev = (SYL_EV)karColor[currKarColPos];
        cRow = sev.row;
      }
      else
      {
        sev = (SYL_EV)karColor[karColor.Count - 1];
        cRow = sev.row;
      }

      if (cRow > 0)
      {
        while (((TEXT_EV)textLines[cRow - 1]).Tick > tick)
        {
          cRow--;
          if (cRow == 0) break;
        }
      }

      return cRow;
    }

    /// <summary>
    /// Time is in hundredths of a second for mp3 and in ticks for MIDI. In mp3 mode the jump
    /// threshold is 200 hundredths and ant is 0; in MIDI mode ant and diff are 0.2 s and 2 s
    /// converted to ticks, recomputed when tempo or tpqn change.
    /// </summary>
    private void updateKaraoke(int localTime)
    {
      if (Suspend)
		 return;

      if (!isMp3)
      {
        dvTmp = 0;
        delta = 0.0;
      }

      if (isMp3)
      {
        ant = 0;
        diff = 200;

        if (dvTmp != dv)
        {
          // Moves delta by the change in the scaled offset at the current time, so changing dv
          // does not make the position jump.
          delta = delta - (localTime * (dvTmp / (dvTmp + 1))) + (localTime * (dv / (dv + 1)));
        }
        dvTmp = dv;

      }
      else
        if (diff == 0 || bpm != Program.engine.soundBoard.RealBpm || Program.engine.currentMidiInfo.Tpqn != Tpqn)
        {
          ant = Program.engine.secToTick(0.200);
          bpm = Program.engine.soundBoard.RealBpm;
          Tpqn = Program.engine.currentMidiInfo.Tpqn;
          diff = Program.engine.secToTick(2.000);
        }

	  // A jump larger than diff resyncs through Seek instead of highlighting; for mp3 delta is
	  // reset to the scaled offset at the new time.
	  if ((lastLocalTime > 0) && (Math.Abs(lastLocalTime - localTime) > diff)) {
          Seek(localTime);
          Thread.Sleep(100);
			lastLocalTime = localTime;
        if (isMp3) delta = localTime * (dvTmp / (dvTmp + 1));
		  return;
	  }

	  lastLocalTime = localTime;

      if (karaokeEdit != null)
        karaokeEdit.jumped = false;

      bool needPause = false;
      bool nextIsNewRow = false;

      if (currKarColPos < karColor.Count)
      {
        SYL_EV sev = (SYL_EV)karColor[currKarColPos];

        // An unsynced syllable stops advancing at this point.
        if (sev.Tick == UInt32.MaxValue)
          return;

        // With f = dvTmp / (dvTmp + 1) a syllable fires at Tick - ant - Tick * f + delta; in mp3
        // mode with dv 0.5, f is 1/3, so a syllable at 600 with delta 0 fires at 400.
        if (localTime >= (int)(sev.Tick - ant) - (sev.Tick * (dvTmp / (dvTmp + 1))) + delta)
        {
          int backTime = 5;
          int autoRow = 0;
		  if (!Program.engine.isMp3) Program.engine.secToTick(backTime);

          if (currKarColPos > 0)
          {
            // An entry with offset 0x7F that starts a new row, or is the first entry, stands for a
            // whole row, so the views work row by row.
            if (((SYL_EV)karColor[currKarColPos]).offset == 0x7F &&
               ((SYL_EV)karColor[currKarColPos]).row > ((SYL_EV)karColor[currKarColPos - 1]).row)
            {
              autoRow = 1;
              rowByRow = true;
            }
            else
            {
              autoRow = 0;
              rowByRow = false;
            }
          }
          else
          {
            if (((SYL_EV)karColor[currKarColPos]).offset == 0x7F)
            {
              autoRow = 1;
              rowByRow = true;
            }
            else
            {
              autoRow = 0;
              rowByRow = false;
            }
          }

          // A following whole-row entry on the same row is skipped when measuring the gap for the
          // pause flag.
          int jumpSyl = 1;
          if (currKarColPos + jumpSyl < karColor.Count)
          {
            if (((SYL_EV)karColor[currKarColPos + jumpSyl]).offset == 0x7F &&
              ((SYL_EV)karColor[currKarColPos + jumpSyl]).row == ((SYL_EV)karColor[currKarColPos]).row)
            {
              jumpSyl++;
            }
          }

          if (currKarColPos == karColor.Count - jumpSyl) needPause = false;
          else
            if (((SYL_EV)karColor[currKarColPos + jumpSyl]).Tick - ((SYL_EV)karColor[currKarColPos]).Tick > nTickPause) needPause = true;

          if (currKarColPos == karColor.Count - 1) nextIsNewRow = false;
          else
            if (((SYL_EV)karColor[currKarColPos + 1]).row > ((SYL_EV)karColor[currKarColPos]).row)
              nextIsNewRow = true;

          karaoke.highlightText(sev.row, sev.offset, needPause, nextIsNewRow, rowByRow);
          if (karaoke2 != null) karaoke2.highlightText(sev.row, sev.offset, needPause, nextIsNewRow, rowByRow);

          needPause = false; nextIsNewRow = false;

          if (karaokeEdit != null) karaokeEdit.highlightText(sev.row, sev.offset);

          currKarColPos++;

          // Scrolling happens here only when not row by row; a second view in fade mode fades to
          // the next row instead.
          if (rowByRow == false)
          {
            karaoke.autoScrollText(autoRow);
            if (karaoke2 != null)
            {
                if (!karaoke2.isFadeMode())
                    karaoke2.autoScrollText(autoRow);
                else
                    karaoke2.autoFadeText(sev.row + 1);
            }
          }

          if (karaokeEdit != null) karaokeEdit.autoScrollText();
        }

        // Row by row, the views scroll 0.83 s before the next syllable's scaled time: 83
        // hundredths for mp3, or secToTick(0.830) for MIDI.
        if (rowByRow && currKarColPos < karColor.Count)
        {
          int d;
          if (Program.engine.isMp3)
          {
            d = 83;
          }
          else
          {
            d = (int)Program.engine.secToTick(0.830);
          }

          if (localTime > (((SYL_EV)karColor[currKarColPos]).Tick - (((SYL_EV)karColor[currKarColPos]).Tick * (dvTmp / (dvTmp + 1))) + delta) - d)
          {
            {
              karaoke.autoScrollText(0);
              if (karaoke2 != null)
              {
                  if (!karaoke2.isFadeMode())
                      karaoke2.autoScrollText(0);
                  else
                      karaoke2.autoFadeText(sev.row + 1);
              }
            }
          }
        }
      }
    }

    /// <summary>
    /// Milliseconds become hundredths; the CDG views get the scaled time back in milliseconds: time
    /// 400 with f = 1/3 and delta 0 gives 533, passed as 5330.
    /// </summary>
    public void updateKaraokeTime(int mSecElapsed)
    {
      time = mSecElapsed / 10;
      updateKaraoke(time);

      if (Program.cdgReader != null)
      {
        int correction = time + (int)((time * (dvTmp / (dvTmp + 1))) - delta);
        Program.cdgReader.updateCdgViews(correction * 10);
      }
    }

    public void updateKaraokeTick(int ticks)
    {
      updateKaraoke(ticks);
    }

    /// <summary>
    /// Finds the first row and first syllable whose tick lies past the target, steps the row back
    /// to the one containing the target, makes that first unreached syllable current, and redraws
    /// each view with the last reached syllable lit. With no rows nothing changes in the views. The
    /// edit view is skipped when its jumped flag is set.
    /// </summary>
    public void Seek(int ticks)
    {
      if (textLines != null && karColor != null)
      {
        int i = 0, j = 0;

        for (i = 0; i < textLines.Count; i++)
        {
          TEXT_EV tev = (TEXT_EV)textLines[i];
          if (tev.Tick > ticks)
            break;
        }

        for (j = 0; j < karColor.Count; j++)
        {
          SYL_EV sevTmp = (SYL_EV)karColor[j];
          if (sevTmp.Tick > ticks) break;
        }

        if (i > 0) i--;

        if (i < textLines.Count)
        {
          currKarColPos = j;

          this.karaoke.setLastRow(i - 1);
          this.karaoke.onlyClear();
          this.karaoke.scrollToItem(i);

          if (j > 0 && j < karColor.Count) karaoke.highlightText(((SYL_EV)karColor[j - 1]).row, ((SYL_EV)karColor[j - 1]).offset, false, false, false);

          if (karaoke2 != null)
          {
            this.karaoke2.setLastRow(i - 1);
            this.karaoke2.onlyClear();
            this.karaoke2.scrollToItem(i);

            if (j > 0 && j < karColor.Count) karaoke2.highlightText(((SYL_EV)karColor[j - 1]).row, ((SYL_EV)karColor[j - 1]).offset, false, false, false);
          }

          if (this.karaokeEdit != null)
          {
            if (!this.karaokeEdit.jumped)
            {
              this.karaokeEdit.setLastRow(i - 1);
              this.karaokeEdit.onlyClear();
              this.karaokeEdit.scrollToItem(i);

              if (j > 0 && j < karColor.Count) karaokeEdit.highlightText(((SYL_EV)karColor[j - 1]).row,
                ((SYL_EV)karColor[j - 1]).offset);
            }
          }
        }

        if (Program.cdgReader != null) Program.cdgReader.seek(ticks * 10);

      }
    }

    /// <summary>
    /// Empties every list and view and resets both positions; the view lists themselves stay
    /// attached.
    /// </summary>
    public void Clear()
    {
      textLines = null;
      karTextLines.Clear();
      karTimeLines.Clear();

      karaoke.setItemsCount(0);
      karColor.Clear();
      karaoke.clear();
      if (karaoke2 != null)
      {
        karaoke2.setItemsCount(0);
        karaoke2.clear();
      }

      if (this.karaokeEdit != null)
      {
        this.karaokeEdit.setItemsCount(0);
        this.karaokeEdit.clear();
      }

      this.currKarColPos = 0;
      this.indexTickPosition = 0;
    }

    /// <summary>
    /// Resets the syllable and bar/beat positions without redrawing any view.
    /// </summary>
    public void toBegin()
    {
      this.currKarColPos = 0;
      this.indexTickPosition = 0;
    }

    public void scrollToItem(int index)
    {
        karaoke.scrollToItem(index);
        if (karaoke2 != null) karaoke2.scrollToItem(index);

        if (karaokeEdit != null) karaokeEdit.scrollToItem(index);
    }

  }
}
