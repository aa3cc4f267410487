/*
 * Row model for one message recipient: it pairs a recipient record with the user it points to and
 * builds a label from that user's name and the message state.
 */
using SOLVONEX.Modules.DataModel;
using Prism.Mvvm;

namespace SOLVONEX.UI.Views.Dialogs
{
    public class RecipientItem : BindableBase
    {
        public RecipientItem(UserMessageItem parent, MES_Recipients recipient)
        {
            Parent = parent;
            Recipient = recipient;
            // Needs both Parent and Parent.Parent to be non-null, since the user is looked up
            // through the grandparent's data repository by U_UserID.
            RecipientUser = Parent.Parent.DataService.DataRepository.U_Users[recipient.U_UserID];
        }

        public UserMessageItem Parent {get;set;}

        public MES_Recipients Recipient {get;set;}
        public U_Users RecipientUser { get; set; }

        /// <summary>
        /// For a user named Anna Meier whose message state is 2, this yields "Meier, Anna
        /// (gelesen)".
        /// </summary>
        public string DisplayName => $"{RecipientUser.LastName}, {RecipientUser.FirstName} ({Status})";

        public string Status
        {
            get
            {
                // State IDs 1 to 5 map to German labels; a null Recipient or any other ID yields
                // "unbekannt".
                switch (Recipient?.TY_MES_MessageStateID)
                {
                    case 1: return "ungelesen";
                    case 2: return "gelesen";
                    case 3: return "weitergeleitet";
                    case 4: return "beantwortet";
                    case 5: return "gelöscht";
                    default: return "unbekannt";
                }
            }
        }
    }
}
