/*
 * Round-trips an ID3 tag through Mp3RW: fields set on bare audio are streamed and put before that
 * audio. A fresh reader must then find the audio right after the tag, keeping the last title set.
 * A tag claiming more bytes than the data holds is refused.
 */
using System.Text;
using Rennoro;
using Xunit;

public class Mp3TagTests
{
	// Song info edit and key/tempo save rewrite the ID3 tag of an MP3.
	[Fact]
	public void TagFramesAreWrittenReplacedAndReadBack()
	{
		byte[] audio = { 0xFF, 0xFB, 0x90, 0x00, 1, 2, 3, 4, 5, 6, 7, 8 };
		Mp3RW rw = new Mp3RW();
		Assert.True(rw.loadHeader(audio));
		Assert.Equal(0, rw.getAudioDataStartPos());
		rw.setTitle("Old title");
		rw.setArtist("Singer");
		rw.setTitle("New title");

		byte[] tag = rw.stream();
		byte[] file = new byte[tag.Length + audio.Length];
		tag.CopyTo(file, 0);
		audio.CopyTo(file, tag.Length);

		Mp3RW back = new Mp3RW();
		Assert.True(back.loadHeader(file));
		Assert.Equal(tag.Length, back.getAudioDataStartPos());
		Assert.Equal("New title", back.getTitle());
		Assert.Equal("Singer", back.getArtist());
	}

	[Fact]
	public void TagLargerThanTheDataIsRefused()
	{
		byte[] data = Encoding.ASCII.GetBytes("ID3\x03\0\0\0\0\x7F\x7F" + "xx");
		Assert.False(new Mp3RW().loadHeader(data));
	}
}
