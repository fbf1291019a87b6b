using System.IO;

namespace MiGMadness.Highscores
{
    /// <summary>
    /// One TopScoreList per HighscoreList, indexed by (int)HighscoreList. Saved as the list count
    /// followed by each list in TopScoreList.Write's layout.
    /// </summary>
    public class TopScoreListContainer
    {
        private TopScoreList[] _lists;

        public TopScoreListContainer(int listCount, int listMaxSize)
        {
            _lists = new TopScoreList[listCount];
            for (int i = 0; i < listCount; i++)
            {
                _lists[i] = new TopScoreList(listMaxSize);
            }
        }

        /// <summary>
        /// Reads what Save writes.
        /// </summary>
        public TopScoreListContainer(BinaryReader reader)
        {
            _lists = new TopScoreList[reader.ReadInt32()];
            for (int i = 0; i < _lists.Length; i++)
            {
                _lists[i] = new TopScoreList(reader);
            }
        }

        public void Save(BinaryWriter writer)
        {
            writer.Write(_lists.Length);
            foreach (TopScoreList list in _lists)
            {
                list.Write(writer);
            }
        }

        /// <summary>
        /// No network session shares scores in this game, so the session argument is always null and
        /// the entry only goes into the local list.
        /// </summary>
        public bool AddEntry(int listIndex, TopScoreEntry entry, object session)
        {
            return _lists[listIndex].AddEntry(entry);
        }

        public int GetFullListSize(int listIndex)
        {
            return _lists[listIndex].GetFullCount();
        }

        public void FillPageFromFullList(int listIndex, int pageNumber, TopScoreEntry[] page)
        {
            _lists[listIndex].FillPageFromFullList(pageNumber, page);
        }
    }
}
