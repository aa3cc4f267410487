/*
 * Event payload that listeners fill with metadata strings about the navigated context.
 */
using System.Collections.Generic;
using SOLVONEX.SharedLibrary.Events;

namespace SOLVONEX.UI.Views.Dialogs.Events
{
    public class CollectNavigatedContextMetadata : ICollectNavigatedContextMetadata
    {
        #region Constructors

        public CollectNavigatedContextMetadata()
        {
            // A HashSet, so a string added by several listeners is kept only once.
            Metadata = new HashSet<string>();
        }

        #endregion Constructors

        #region Properties

        public ICollection<string> Metadata { get; private set; }

        #endregion Properties
    }
}
