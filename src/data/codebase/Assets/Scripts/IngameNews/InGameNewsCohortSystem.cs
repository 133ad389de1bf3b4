/*
 * Orders news items by ascending priority value and keeps at most the first five for display;
 * Start and Update are empty.
 */
using System.Collections;
using UnityEngine;

namespace Assets.Scripts.IngameNews {
    public class InGameNewsCohortSystem : MonoBehaviour {
        void Start() {
        }

        void Update() {
        }

        /// <summary>
        /// Sorts a list of indices rather than the items, moving each index of the current priority
        /// into the next free slot, so items with equal priorities keep their input order. Example:
        /// priorities [3,1,3,2] produce indices [1,3,0,2], so items 1, 3, 0 and 2 are returned.
        /// </summary>
        public InGameNewsItem[] GetFilterdNewsItems(InGameNewsItem[] newsItems) {
            ArrayList newsItemsSorted = new ArrayList();
            ArrayList priorityList = new ArrayList();

            //Compute priority list
            for (int i = 0; i < newsItems.Length; i++) {
                newsItemsSorted.Add(i);
                int priority = newsItems[i].priority;
                if (priorityList.Count == 0 || priorityList.IndexOf(priority) == -1) {
                    priorityList.Add(priority);
                }
            }

            //Sort array
            int newsArraySize = newsItemsSorted.Count;
            priorityList.Sort();

            int insertPos = -1;
            for (int p = 0; p <= priorityList.Count; p++) {
                for (int n = insertPos + 1; n < newsArraySize; n++) {
                    if (newsItems[(int)newsItemsSorted[n]].priority == (int)priorityList[p]) {
                        newsItemsSorted.Insert(insertPos + 1, newsItemsSorted[n]);
                        // The insertion shifted the original entry one place to the right, so it
                        // is removed at n+1.
                        newsItemsSorted.RemoveAt(n + 1);
                        insertPos++;
                    }
                }
            }

            //Limit to 5
            if (newsArraySize == 0) {
                // An empty input yields null, not an empty array.
                return null;
            }
            if (newsArraySize > 5) {
                newsArraySize = 5;
            }
            InGameNewsItem[] newsItemsToDisplay = new InGameNewsItem[newsArraySize];
            for (int i = 0; i < newsItemsToDisplay.Length; i++) {
                newsItemsToDisplay[i] = newsItems[(int)newsItemsSorted[i]];
            }

            return newsItemsToDisplay;
        }
    }
}
