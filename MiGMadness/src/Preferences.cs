using System.IO;

namespace MiGMadness
{
	public class Preferences
	{
		/// <summary>
		/// A private lock object, so outside code cannot take the same lock as Save.
		/// </summary>
		private readonly object SYNC = new object();

		public Preferences ()
		{
			// The constructor relies on ResetToDefaults, so a new instance always starts from
			// default values.
			ResetToDefaults();
		}

		public void Load (BinaryReader reader)
		{
		}

		public void Save (BinaryWriter writer)
		{
			lock (SYNC)
			{
			}
		}

		public void ResetToDefaults ()
		{
		}

	} // End of class Preferences

} // End of namespace MiGMadness
