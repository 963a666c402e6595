// Stand-in for the WUApiLib COM interop (Windows Update Agent API, not served here): the update session and its
// searcher. No Windows Update agent can be asked here, so it answers as a machine with no update source and no
// update history: a search finds no updates and the history is empty.
using System;
using System.Collections;
using System.Collections.Generic;

namespace WUApiLib
{
    public enum UpdateType
    {
        utSoftware = 1,
        utDriver = 2
    }

    public interface ICategory
    {
        string Name { get; }
    }

    public interface IUpdate
    {
        string Title { get; }

        UpdateType Type { get; }

        string MsrcSeverity { get; }

        bool IsInstalled { get; }

        bool IsMandatory { get; }

        IEnumerable Categories { get; }
    }

    public interface IUpdateCollection : IEnumerable
    {
        int Count { get; }
    }

    public interface ISearchResult
    {
        IUpdateCollection Updates { get; }
    }

    public interface IUpdateHistoryEntry
    {
        DateTime Date { get; }
    }

    public interface IUpdateSearcher
    {
        ISearchResult Search(string criteria);

        int GetTotalHistoryCount();

        IEnumerable QueryHistory(int startIndex, int count);
    }

    public class UpdateSessionClass
    {
        public IUpdateSearcher CreateUpdateSearcher() => new UpdateSearcher();

        private sealed class UpdateSearcher : IUpdateSearcher
        {
            // What the (absent) update source and history hold.
            private readonly List<IUpdate> available = new List<IUpdate>();
            private readonly List<IUpdateHistoryEntry> history = new List<IUpdateHistoryEntry>();

            public ISearchResult Search(string criteria) => new SearchResult(new UpdateCollection(available));

            public int GetTotalHistoryCount() => history.Count;

            public IEnumerable QueryHistory(int startIndex, int count)
            {
                if (startIndex < 0 || count < 0 || startIndex + count > history.Count)
                {
                    throw new ArgumentOutOfRangeException(nameof(count));
                }

                return history.GetRange(startIndex, count);
            }
        }

        private sealed class SearchResult : ISearchResult
        {
            public SearchResult(IUpdateCollection updates)
            {
                Updates = updates;
            }

            public IUpdateCollection Updates { get; }
        }

        private sealed class UpdateCollection : IUpdateCollection
        {
            private readonly List<IUpdate> updates;

            public UpdateCollection(IEnumerable<IUpdate> updates)
            {
                this.updates = new List<IUpdate>(updates);
            }

            public int Count => updates.Count;

            public IEnumerator GetEnumerator() => updates.GetEnumerator();
        }
    }
}
