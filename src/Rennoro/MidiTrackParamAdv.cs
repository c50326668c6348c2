/*
 * Plain data holder with six integer values, each paired with a same-named boolean has-flag; it
 * contains no logic.
 */
namespace Rennoro
{
	public class MidiTrackParamAdv
	{
		public int decay;
		public int attack;
		public int release;
		public int resonance;
		public int cutOff;
		public int sustain;
		public bool hasDecay;
		public bool hasAttack;
		public bool hasRelease;
		public bool hasResonance;
		public bool hasCutOff;
		public bool hasSustain;
	}
}
