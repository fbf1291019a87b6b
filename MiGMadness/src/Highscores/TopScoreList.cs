/*
 * Keeps a ranked score table ordered by TopScoreEntry.CompareTo, best first, with at most one
 * entry per gamertag and at most _maxSize entries. _entryList holds the order and _entryMap
 * indexes the same entries by gamertag; all public methods work under the SYNC lock. Callers read
 * it in pages, from the full table or from a view rebuilt on each call that keeps only the
 * signed-in gamer and their friends. It round-trips through a binary stream and can be sent to
 * peers one entry per packet.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Net;
using System.IO;
using Microsoft.Xna.Framework;

namespace MiGMadness.Highscores
{
    public class TopScoreList
    {
        private int _maxSize;
        private List<TopScoreEntry> _entryList;
        private List<TopScoreEntry> _filteredList;
        private Dictionary<string, TopScoreEntry> _entryMap;
        readonly object SYNC = new object();

        public TopScoreList(int maxSize)
        {
            _maxSize = maxSize;
            _entryList = new List<TopScoreEntry>();
            _filteredList = new List<TopScoreEntry>();
            _entryMap = new Dictionary<string, TopScoreEntry>();
        }

        /// <summary>
        /// Reads the layout Write produces: the size cap, an entry count, then the entries; entries
        /// failing IsLegal are dropped and the rest keep their stream order.
        /// </summary>
        public TopScoreList(BinaryReader reader)
            : this(reader.ReadInt32())
        {
            int entryCount = reader.ReadInt32();
            for (int i = 0; i < entryCount; i++)
            {
                TopScoreEntry entry = new TopScoreEntry(reader, true);
                if (entry.IsLegal())
                {
                    this._entryMap[entry.Gamertag] = entry;
                    this._entryList.Add(entry);
                }
            }
        }

        public bool ContainsEntryForGamertag(string gamertag)
        {
            lock (SYNC)
            {
                for (int i = 0; i < _entryList.Count; i++)
                {
                    if (_entryList[i].Gamertag == gamertag) return true;
                }
                return false;
            }
        }

        public int GetFullCount()
        {
            int count;
            lock (SYNC) count = _entryList.Count;
            return count;
        }

        /// <summary>
        /// Rebuilds the friends view without touching ranks, just to count it.
        /// </summary>
        public int GetFilteredCount(SignedInGamer gamer)
        {
            int count;
            lock (SYNC)
            {
                InitFilteredList(gamer, false);
                count = _filteredList.Count;
            }
            return count;
        }

        public void FillPageFromFullList(int pageNumber, TopScoreEntry[] page)
        {
            lock (SYNC) FillPage(this._entryList, true, pageNumber, page);
        }

        public void FillPageFromFilteredList(int pageNumber, TopScoreEntry[] page, SignedInGamer gamer)
        {
            lock (SYNC)
            {
                InitFilteredList(gamer, true);
                FillPage(this._filteredList, false, pageNumber, page);
            }
        }

        public int FillPageThatContainsGamertagFromFullList(TopScoreEntry[] page, string gamertag)
        {
            int index = 0;
            lock (SYNC)
            {
                for (int i = 0; i < this._entryList.Count; i++)
                {
                    if (_entryList[i].Gamertag == gamertag)
                    {
                        index = i;
                        break;
                    }
                }
                // An absent gamertag leaves index at 0, so the first page is returned; with 10
                // slots and the entry at index 23, 23 / 10 gives page 2.
                int pageNumber = index / page.Length;
                FillPage(this._entryList, true, pageNumber, page);
                return pageNumber;
            }
        }

		public int FillPageThatContainsGamertagFromFilteredList(TopScoreEntry[] page, SignedInGamer gamer) {
		    int index = 0;
			lock(SYNC) {
				InitFilteredList(gamer, true);
				for(int i = 0; i < this._filteredList.Count; i++) {
					if(_filteredList[i].Gamertag == gamer.Gamertag) {
						index = i;
						break;
					}
				}
				int pageNumber = index/page.Length;
				FillPage(this._filteredList, false, pageNumber, page);
				return pageNumber;
			}
		}

		/// <summary>
		/// Copies the window starting at pageNumber * page.Length; slots past the end of list
		/// become null, and with initRank each entry records its 1-based position in list.
		/// </summary>
		private void FillPage(List<TopScoreEntry> list, bool initRank, int pageNumber, TopScoreEntry[] page) {
			int index = pageNumber * page.Length;
			for(int i = 0; i < page.Length; i++) {
		        if(index >= 0 && index < list.Count) {
		            page[i] = list[index];
					if(initRank) {
		                page[i].RankAtLastPageFill = index + 1;
					}
				}
				else {
		            page[i] = null;
				}
		        index++;
			}
		}

		/// <summary>
		/// Rebuilds _filteredList in table order; ranks recorded here are positions in the full
		/// list, so a friends page still shows global ranks.
		/// </summary>
		private void InitFilteredList(SignedInGamer gamer, bool initRank) {
			string gamertag = gamer.Gamertag;
			FriendCollection friends = gamer.GetFriends();
			_filteredList.Clear();
			for(int i = 0; i < _entryList.Count; i++) {
				TopScoreEntry entry = this._entryList[i];
				if(entry.Gamertag == gamertag) {
					_filteredList.Add(entry);
					if(initRank) {
                        entry.RankAtLastPageFill = i + 1;
                    }
                }
				else {
					foreach(FriendGamer friendGamer in friends) {
						if(entry.Gamertag == friendGamer.Gamertag) {
							_filteredList.Add(entry);
							if(!initRank) {
								break;
							}
                            entry.RankAtLastPageFill = i + 1;
                            break;
						}
					}
				}
			}
		}

		public void Write(BinaryWriter writer) {
			lock(SYNC) {
				writer.Write(_maxSize);
				writer.Write(_entryList.Count);
				foreach(TopScoreEntry entry in _entryList) {
					entry.Write(writer);
				}
			}
		}

		/// <summary>
		/// Keeps the better of two entries for one gamertag: a worse new entry is rejected, an
		/// equal one only passes on its IsLocalEntry flag, a better one replaces the old. Returns
		/// true only when an entry was inserted.
		/// </summary>
		public bool AddEntry(TopScoreEntry entry) {
			if(!entry.IsLegal()) return false;
		    lock(SYNC) {
		        string name = entry.Gamertag;
		        if(_entryMap.ContainsKey(name)) {
		            TopScoreEntry existingEntry = _entryMap[name];
		            int cmp = entry.CompareTo(existingEntry);
		            if (cmp < 0) return false;
		            if (cmp == 0)
		            {
		                //will store when this leaderboardInfo has been updated and should be written to storage
		                existingEntry.IsLocalEntry = entry.IsLocalEntry; 
		                return false;
		            }
		            // Removing the old entry first frees a slot, so AddNewEntry cannot reject the
		            // better entry for lack of room.
		            _entryList.Remove(existingEntry);
		            AddNewEntry(entry);
		            return true;
		        }
		        return AddNewEntry(entry);
		    }
		}

		// assumes _entryMap does not contain an entry for this gamertag
		private bool AddNewEntry(TopScoreEntry entry) {
			// Inserts before the first entry the new one equals or beats, so a tie ranks the
			// newcomer first; with max 3 and entries A, B, C, a newcomer beating B lands at index
			// 1 and C is evicted from list and map.
			for(int i = 0; i < _entryList.Count; i++) {
				if(entry.CompareTo(_entryList[i]) >= 0) {
					_entryList.Insert(i, entry);
					_entryMap[entry.Gamertag] = entry;
					if(_entryList.Count > _maxSize) {
						TopScoreEntry entry2 = _entryList[_maxSize];
						_entryList.RemoveAt(_maxSize);
						_entryMap.Remove(entry2.Gamertag);
					}
					return true;
				}
			}
			// Reached when the entry ranks below all others; it is appended only while there is
			// room.
			if(_entryList.Count < _maxSize) {
				_entryList.Add(entry);
				_entryMap[entry.Gamertag] = entry;
				return true;
			}
			return false;
		}

		/// <summary>
		/// Marks every entry as local so a following transfer sends the whole table.
		/// </summary>
		public void InitForTransfer() {
			lock(SYNC) {
				foreach(TopScoreEntry entry in this._entryList) {
					entry.IsLocalEntry = true;
				}
			}
		}

		/// <summary>
		/// Sends one local entry per call as a zero byte, the list index, then the entry, and
		/// returns the index to resume from, or -1 once no local entries remain.
		/// </summary>
		public int WriteNextTransferEntry(PacketWriter writer, int myListIndex, int entryIndex) {
		    lock (SYNC)
		    {
		        while(entryIndex < _entryList.Count) {
		            if(_entryList[entryIndex].IsLocalEntry) {
		                writer.Write((byte)0);
		                writer.Write((byte)myListIndex);
		                _entryList[entryIndex].Write(writer);
		                return entryIndex + 1;
		            }
		            entryIndex++;
		            Thread.Sleep(1);
		        }
		        return -1;
		    }
		}

		/// <summary>
		/// Merges a received entry through AddEntry, so the same legality and best-per-gamertag
		/// rules apply.
		/// </summary>
		public bool ReadTransferEntry(PacketReader reader) {
		    lock (SYNC) return AddEntry(new TopScoreEntry(reader, false));
		}
    }
}
