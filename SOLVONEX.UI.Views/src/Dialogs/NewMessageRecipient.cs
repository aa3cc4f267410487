/*
 * Wraps a user as a choice in the new-message recipient list, with a "LastName, FirstName (Token)"
 * label that the list sorts and displays by.
 */
#region using directives

using SOLVONEX.Modules.DataModel;
using Prism.Mvvm;


#endregion using directives

namespace SOLVONEX.UI.Views.Dialogs
{
	public class NewMessageRecipient : BindableBase
	{
		public NewMessageRecipient(U_Users recipientUser)
		{
			RecipientUser = recipientUser;
		}

		public U_Users RecipientUser { get; set; }

		public string DisplayName
		{
			get
			{
				return $"{RecipientUser.LastName}, {RecipientUser.FirstName} ({RecipientUser.Token})";
			}
		}
	}
}
