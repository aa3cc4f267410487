/*
 * Wraps one stored message for display and editing in the messages dialog. On construction it
 * builds the recipient list, skipping users no longer in the repository. It also works out whether
 * the current user is an unread recipient, and fills the header, text, "Von:" and "An:" lines.
 * Header and text are editable copies of the entity fields. Changing them makes the parent view
 * model re-check its commands, and the parent copies them back to the entity only when sending.
 */
#region using directives

using SOLVONEX.SharedLibrary.DataModel;
using SOLVONEX.SharedLibrary.DataModel.Query;

using Prism.Mvvm;

using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Windows.Data;
using SOLVONEX.SharedLibrary.DependencyInjection;
using Prism.Navigation.Regions;
using SOLVONEX.UI.Views.Common;
using SOLVONEX.Modules.DataModel;

#endregion using directives

namespace SOLVONEX.UI.Views.Dialogs
{
	public class UserMessageItem : BindableBase
	{
		/// <summary>
		/// isOldMessage is false only for a draft composed in the dialog, and the parent's send
		/// check rejects items marked old. Parent must already have DataService and its commands,
		/// because Initialize reads both.
		/// </summary>
		public UserMessageItem(UserMessagesViewVM parent, MES_Messages message, U_Users sender, bool isOldMessage = true)
		{
			Parent = parent;
			Message = message;
			Sender = sender;
			IsOldMessage = isOldMessage;

			Initialize();
		}

		/// <summary>
		/// Stays true unless the current user is a recipient of someone else's message whose state
		/// is still Uncommitted. The parent's read command is enabled only while this is false.
		/// </summary>
		public bool IsRead { get; set; }

		private void Initialize()
		{
			IsRead = true;

			Recipients = new ObservableCollection<RecipientItem>();
			// The default view sorts recipients by label for display. RefreshMessageTo sorts on
			// its own, because the collection itself keeps insertion order.
			CollectionViewSource.GetDefaultView(Recipients).SortDescriptions.Add(new SortDescription(nameof(RecipientItem.DisplayName), ListSortDirection.Ascending));

			foreach (var item in Message.MES_RecipientsMES_Message)
			{
				// Überspringe gelöschte Benutzer
				if (Parent.DataService.DataRepository.U_Users.ContainsKey(item.U_UserID))
				{
					Recipients.Add(new RecipientItem(this, item));

					// Ist es für mich?
					if (Message.U_UserID_Sender != Parent.UserID)
					{
						if (item.U_UserID == Parent.UserID)
						{
							// Set only for a message from someone else to the current user. It
							// stays null for the user's own sent messages, so the parent's read
							// and delete steps that change recipient state leave those untouched.
							CurrentRecepient = item;

							if (item.TY_MES_MessageStateID == (short)MessageState.Uncommitted)
							{
								IsRead = false;
							}
						}
					}
				}
			}

			// These go through the setters, which call Parent.RefreshCommands, so the parent's
			// commands must exist before any item is built.
			MessageHeader = Message.Header;
			MessageText = Message.Message;

			// The parent passes a null Sender when the sender id is missing or unknown; such a
			// message gets the deleted-user text instead of a name.
			if (Sender != null)
			{
				MessageFrom = $"Von: {Sender.LastName}, {Sender.FirstName} ({Message.H_Created:dd.MM.yyyy HH:mm})";
			}
			else
			{
				MessageFrom = $"Von: Benutzer gelöscht ({Message.H_Created:dd.MM.yyyy HH:mm})";
			}

			RefreshMessageTo();
		}

		public MES_Recipients CurrentRecepient { get; set; }

		/// <summary>
		/// Rebuilds the "An:" line from Recipients sorted by label and joined with " / ". For
		/// example, labels B and A give "An: A / B". The parent calls this after adding a
		/// recipient, because adding to Recipients alone does not update MessageTo.
		/// </summary>
		public void RefreshMessageTo()
		{
			var messageTo = "An: ";
			messageTo += string.Join(" / ", Recipients.OrderBy(x => x.DisplayName).Select(x => x.DisplayName));

			MessageTo = messageTo;
		}

		public string MessageTo
		{
			get
			{
				return _messageTo;
			}
			set
			{
				if (value == _messageTo)
				{
					return;
				}

				_messageTo = value;
				RaisePropertyChanged();
			}
		}

		public string MessageFrom
		{
			get
			{
				return _messageFrom;
			}
			set
			{
				if (value == _messageFrom)
				{
					return;
				}

				_messageFrom = value;
				RaisePropertyChanged();
			}
		}

		public UserMessagesViewVM Parent { get; }

		public U_Users Sender { get; }

		public bool IsOldMessage { get; }

		public string MessageText
		{
			get
			{
				return _messageText;
			}
			set
			{
				if (value == _messageText)
				{
					return;
				}

				_messageText = value;
				RaisePropertyChanged();
				// Lets the parent re-check whether sending is possible while the draft text is
				// edited.
				RefreshParent();
			}
		}

		public string MessageHeader
		{
			get
			{
				return _messageHeader;
			}
			set
			{
				if (value == _messageHeader)
				{
					return;
				}

				_messageHeader = value;
				RaisePropertyChanged();
				RefreshParent();
			}
		}

		private void RefreshParent()
		{
			Parent.RefreshCommands();
		}

		/// <summary>
		/// Built from the entity's header and creation time, not from the edited MessageHeader. The
		/// parent quotes it in reply and forward text.
		/// </summary>
		public string DisplayName
		{
			get
			{
				return $"{Message.Header} ({Message.H_Created:dd.MM.yyyy HH:mm})";
			}
		}

		public MES_Messages Message { get; }

		public ObservableCollection<RecipientItem> Recipients { get; set; }

		private string _messageText;

		private string _messageHeader;

		private string _messageTo;

		private string _messageFrom;
	}
}
