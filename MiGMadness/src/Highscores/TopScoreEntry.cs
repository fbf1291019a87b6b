using System.IO;

namespace MiGMadness.Highscores
{
    /// <summary>
    /// Stores a single high score entry.
    /// </summary>
    public class TopScoreEntry
    {
        string gamertag;                    // user who achieved this score
        int waves;
        int score;

        bool isLocalEntry;					// true, unless this is a downloaded (remote) score.

        /// <summary>
        /// Indicates the score entry was the navigationIndex of the leaderboard
        /// page download that filled the block with the perverse aim of being able
        /// to detect when a row is clicked on after a refresh occurs
        /// </summary>
        int rankAtLastPageFill;

        #region Properties


        public string Gamertag
        {
            get { return gamertag; }
        }

        public int Waves
        {
            get { return waves; }
        }

        public int Score
        {
            get { return score; }
        }

        public bool IsLocalEntry
        {
            get { return isLocalEntry; }
            set { isLocalEntry = value; }
        }

        /// <summary>
        /// records the topScoreScreenIndex at the time of download in which this instance was
        /// used to fill a row.  Used to record the position in the leaderboard from which the
        /// asset was downloaded.  Used to provide auto-refresh context when a leaderboard entry
        /// is click on and this refresh occurs.
        /// </summary>
        public int RankAtLastPageFill
        {
            get { return rankAtLastPageFill; }
            set { rankAtLastPageFill = value; }
        }

        #endregion

        #region frequently used constructors


        /// <summary>
        /// Constructs a new high score entry for the local player
        /// </summary>
        public TopScoreEntry(string gamertag, int waves, int score)
        {
            this.gamertag = gamertag;
            this.waves = waves;
            this.score = score;
            this.isLocalEntry = true;
        }

        /// <summary>
        /// Constructs a high score entry by reading it back from a stream.
        /// </summary>
        public TopScoreEntry(BinaryReader reader, bool isLocalEntry)
        {
            // The read order has to match Write exactly: string, waves, score.
            gamertag = reader.ReadString();
            waves = reader.ReadInt32();
            score = reader.ReadInt32();
            this.isLocalEntry = isLocalEntry;
        }

        /// <summary>
        /// Compares two high score entries so we can sort them into order.
        /// </summary>
        public int CompareTo(TopScoreEntry other)
        {
            // Only score is compared. Waves and gamertag are ignored, so entries with equal scores
            // compare as equal.
            if (score < other.score) { return -1; }
            if (score > other.score) { return 1; }
            return 0;
        }

        /// <summary>
        /// Writes a high score entry out to a stream.
        /// </summary>
        public void Write(BinaryWriter writer)
        {
            // BinaryWriter writes the string with a length prefix, which is what ReadString
            // expects.
            writer.Write(this.gamertag);
            writer.Write(waves);
            writer.Write(score);
        }


        /// <summary>
        /// checks gamertag for illegal characters and sensible numerical
        /// aren't negative or longer than 15 characters (max xbox gamertag length)
        /// </summary>
        public bool IsLegal()
        {
            //check null entry
            if (gamertag == null || gamertag.Length < 1 || gamertag.Length > 15)
            {
                return false;
            }

            //check gamertag not numeric and not containing invalid characters
            for (int i = 0; i < gamertag.Length; i++)
            {
                char c = gamertag[i];
                if (c >= 'A' && c <= 'Z')
                {
                    continue;
                }
                if (c >= 'a' && c <= 'z')
                {
                    continue;
                }
                if (c >= '0' && c <= '9')
                {
                    continue;
                }
                if (c == ' ')
                {
                    continue;
                }

                //invalid character - be careful here changing as space is in allowed characters
                return false;
            }

            //check numerical fields aren't negative
            if (score < 0 || waves < 0)
            {
                return false;
            }

            //if arrived at here, must be OK
            return true;

        }

        #endregion
    }
}
