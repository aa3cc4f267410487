/*
 * Drives a user messaging dialog with the boxes Inbox, Sent, Trash and New. OnNavigatedTo takes
 * the current user from the status service and loads that user's non-archived messages into
 * UserMessages. RefreshCurrentMessages then rebuilds CurrentMessages for the selected box as fresh
 * UserMessageItem wrappers, selects the newest one and recomputes the counters. Commands change
 * entity state in place, or add a new message to the data context, and then call
 * DataService.SaveChanges, whose callback refreshes the list. Items call RefreshCommands when
 * their text changes, so command availability follows the editing.
 */
#region using directives

using SOLVONEX.SharedLibrary.DataModel;
using SOLVONEX.SharedLibrary.DataModel.Query;
using SOLVONEX.SharedLibrary.Events;
using SOLVONEX.SharedLibrary.Services;
using SOLVONEX.UI.Views.Common;
using SOLVONEX.UI.Views.Dialogs.Events;
using Microsoft.Extensions.Logging;
using Prism.Commands;
using Prism.Events;
using System;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Data;
using SOLVONEX.SharedLibrary.DependencyInjection;
using Prism.Navigation.Regions;
using SOLVONEX.Modules.DataModel;
using System.Data;

#endregion using directives

namespace SOLVONEX.UI.Views.Dialogs
{
	/// <summary>
	/// Registered as transient, so each resolution gets its own message lists and selection state.
	/// </summary>
	[RegisterDependency(DependencyReuse.Transient)]
	public class UserMessagesViewVM : NavigationAwareViewModel
	{
		/// <summary>
		/// Initialize runs before navigation, so the commands and the active-user list exist before
		/// CurrentUser is known. Until OnNavigatedTo sets the user, UserID returns -1.
		/// </summary>
		public UserMessagesViewVM(ILogger logger, IEventAggregator aggregator, IDataService dataService, INavigationStatusService statusService) : base(logger, aggregator)
		{
			DataService = dataService;
			StatusService = statusService;

			Initialize();
		}

		public DelegateCommand AddRecipientCommand { get; set; }

		public DelegateCommand CloseDialogCommand { get; set; }

		public UserMessageItem CurrentMessage
		{
			get
			{
				return _currentMessage;
			}
			set
			{
				// There is no equality check: every assignment, including null, re-evaluates all
				// commands and notifies the view.
				_currentMessage = value;
				OnCurrentMessageChanged();
				RaisePropertyChanged();
			}
		}

		public string CurrentMessageBoxHeader
		{
			get
			{
				return _currentMessageBoxHeader;
			}
			set
			{
				_currentMessageBoxHeader = value;
				RaisePropertyChanged();
			}
		}

		public MessageBoxType CurrentMessageBoxType
		{
			get
			{
				return _currentMessageBoxType;
			}
			set
			{
				if (value == _currentMessageBoxType)
				{
					return;
				}

				_currentMessageBoxType = value;
				RaisePropertyChanged();
			}
		}

		/// <summary>
		/// Rebuilt with new wrapper objects on every box switch, save or load. Code therefore
		/// reselects items by MES_MessageID instead of keeping references.
		/// </summary>
		public ObservableCollection<UserMessageItem> CurrentMessages { get; set; }

		public U_Users CurrentUser { get; set; }

		public IDataService DataService { get; set; }

		public DelegateCommand DeleteMessageCommand { get; set; }

		public DelegateCommand ForwardMessageCommand { get; set; }

		public int InboxCount
		{
			get
			{
				return _inboxCount;
			}
			set
			{
				_inboxCount = value;
				RaisePropertyChanged();
			}
		}

		public DelegateCommand NewMessageCommand { get; set; }

		public DelegateCommand ReadMessageCommand { get; set; }

		public ObservableCollection<NewMessageRecipient> RecipientUsers { get; set; }

		public DelegateCommand ReplyMessageCommand { get; set; }

		public NewMessageRecipient SelectedRecipient
		{
			get
			{
				return _selectedRecipient;
			}
			set
			{
				if (Equals(value, _selectedRecipient))
				{
					return;
				}

				_selectedRecipient = value;
				RaisePropertyChanged();
				RefreshCommands();
			}
		}

		public DelegateCommand SendMessageCommand { get; set; }

		public int SentCount
		{
			get
			{
				return _sentCount;
			}
			set
			{
				_sentCount = value;
				RaisePropertyChanged();
			}
		}

		public INavigationStatusService StatusService { get; set; }

		public DelegateCommand<string> SwitchMessageBoxCommand { get; set; }

		public int TrashCount
		{
			get
			{
				return _trashCount;
			}
			set
			{
				if (value == _trashCount)
				{
					return;
				}

				_trashCount = value;
				RaisePropertyChanged();
			}
		}

		/// <summary>
		/// Holds the loaded messages across all boxes, and every box and counter is filtered from
		/// this list. Sending and deleting from the Sent box update it directly instead of
		/// reloading.
		/// </summary>
		public List<MES_Messages> UserMessages { get; set; }

		/// <summary>
		/// Starts at Inbox, so the first load shows received messages.
		/// </summary>
		private MessageBoxType _currentMessageBoxType = MessageBoxType.Inbox;

		public int UserID
		{
			get
			{
				return CurrentUser?.U_UserID ?? -1;
			}
		}

		private void AddRecipient()
		{
			// Builds an unsaved recipient row in Uncommitted state on the draft. It is attached to
			// the message entity only in SendMessage.
			if (CurrentMessage != null && SelectedRecipient != null)
			{
				CurrentMessage.Recipients.Add(new RecipientItem(CurrentMessage, new MES_Recipients()
				{
					U_UserID = SelectedRecipient.RecipientUser.U_UserID,
					IsActive = true,
					TY_MES_MessageStateID = (short)MessageState.Uncommitted
				}));

				CurrentMessage.RefreshMessageTo();
				// Clearing the selection re-runs RefreshCommands through the setter, so the add
				// command stays disabled until another user is picked.
				SelectedRecipient = null;
			}
		}

		/// <summary>
		/// Sending needs the New box, a draft created in the dialog rather than a loaded message,
		/// at least one recipient, and a non-blank header and text.
		/// </summary>
		public bool CanSendMessage()
		{
			return CurrentMessageBoxType == MessageBoxType.New
					&& CurrentMessage != null && !CurrentMessage.IsOldMessage
					&& CurrentMessage.Recipients.Any() && !string.IsNullOrWhiteSpace(CurrentMessage.MessageText) && !string.IsNullOrWhiteSpace(CurrentMessage.MessageHeader);
		}

		private void CloseDialog()
		{
			Aggregator.GetEvent<PubSubEvent<ICloseUserDialogEvent>>().Publish(new CloseUserDialogEvent()
			{
				DialogResult = true,
				Source = nameof(UserMessagesViewVM)
			});
		}

		private void DeleteMessage()
		{
			var message = CurrentMessage;

			if (message == null)
			{
				return;
			}

			// Each box deletes differently. Inbox marks the user's recipient row Deleted, which
			// moves the message from the inbox filter to the trash filter. Sent deactivates the
			// message and drops it from the local list. Trash deactivates the recipient row, which
			// removes the message from both filters.
			switch (CurrentMessageBoxType)
			{
				case MessageBoxType.Inbox:
					if (message.CurrentRecepient != null)
					{
						message.CurrentRecepient.TY_MES_MessageStateID = (short)MessageState.Deleted;
						message.CurrentRecepient.H_LastUpdate = DateTime.Now;
					}

					break;

				case MessageBoxType.Sent:
					message.Message.IsActive = false;
					_ = UserMessages.Remove(message.Message);
					break;

				case MessageBoxType.Trash:
					if (message.CurrentRecepient != null)
					{
						message.CurrentRecepient.IsActive = false;
						message.CurrentRecepient.H_LastUpdate = DateTime.Now;
					}

					break;
			}

			// The edits above are tracked only until saved. The callback rebuilds the current box,
			// which clears the selection and then picks the newest message.
			DataService.SaveChanges(result =>
			{
				RefreshCurrentMessages();
			}, "Lösche Nachricht");
		}

		private void ForwardMessage()
		{
			// The original is captured first, because NewMessage replaces CurrentMessage with a
			// fresh draft.
			var message = CurrentMessage;

			if (message == null)
			{
				return;
			}

			NewMessage();

			// Header and quoted text are filled only when the original sender is known. Otherwise
			// the draft keeps its default header and empty text.
			if (CurrentMessage != null && message.Sender != null)
			{
				CurrentMessage.MessageHeader = "Fwd: " + message.MessageHeader;
				CurrentMessage.MessageText = Environment.NewLine + Environment.NewLine + Environment.NewLine + "-----------------------------" + Environment.NewLine + "Weitergeleitete Nachricht: " + message.DisplayName + Environment.NewLine + "An: " + message.MessageTo + Environment.NewLine + Environment.NewLine + message.MessageText;
			}
		}

		private void Initialize()
		{
			CurrentMessages = new ObservableCollection<UserMessageItem>();
			// Sorts by the nested property path Message.H_Created, newest first.
			CollectionViewSource.GetDefaultView(CurrentMessages).SortDescriptions.Add(new SortDescription(nameof(UserMessageItem.Message) + "." + nameof(MES_Messages.H_Created), ListSortDirection.Descending));

			// Only users active when the view model is built are offered; this list is not
			// refreshed later.
			RecipientUsers = new ObservableCollection<NewMessageRecipient>();
			CollectionViewSource.GetDefaultView(RecipientUsers).SortDescriptions.Add(new SortDescription(nameof(NewMessageRecipient.DisplayName), ListSortDirection.Ascending));

			// Alle aktiven Anwender
			foreach (var user in DataService.DataRepository.U_Users.Values.Where(x => x.IsActive).ToArray())
			{
				RecipientUsers.Add(new NewMessageRecipient(user));
			}

			NewMessageCommand = new DelegateCommand(NewMessage);
			// With no CurrentMessage, the ?. yields null, !null is null and null == true is false,
			// so adding is disabled. With a draft, adding is enabled only if the selected user is
			// not already among its recipients.
			AddRecipientCommand = new DelegateCommand(AddRecipient, () =>
			{
				return CurrentMessageBoxType == MessageBoxType.New
						&& SelectedRecipient != null
						&& !CurrentMessage?.Recipients.Any(x => x.RecipientUser.U_UserID == SelectedRecipient.RecipientUser.U_UserID) == true;
			});

			CloseDialogCommand = new DelegateCommand(CloseDialog);
			SendMessageCommand = new DelegateCommand(SendMessage, CanSendMessage);
			SwitchMessageBoxCommand = new DelegateCommand<string>(SwitchMessageBox);
			// Delete, reply, forward and read need a selected message in the listed boxes.
			// RefreshCommands must run after any change to what these predicates read.
			DeleteMessageCommand = new DelegateCommand(DeleteMessage, () =>
			{
				return CurrentMessage != null && CurrentMessageBoxType != MessageBoxType.New;
			});
			ReplyMessageCommand = new DelegateCommand(ReplyMessage, () =>
			{
				return CurrentMessage != null && CurrentMessageBoxType == MessageBoxType.Inbox;
			});
			ForwardMessageCommand = new DelegateCommand(ForwardMessage, () =>
			{
				return CurrentMessage != null && (CurrentMessageBoxType == MessageBoxType.Inbox || CurrentMessageBoxType == MessageBoxType.Sent);
			});
			ReadMessageCommand = new DelegateCommand(ReadMessage, () =>
			{
				return CurrentMessage != null && !CurrentMessage.IsRead && CurrentMessageBoxType == MessageBoxType.Inbox;
			});
		}

		private void LoadUserMessages()
		{
			// Waits until the data service is initialized, then queries the non-archived messages
			// of UserID. The result callback stores them and rebuilds the current box.
			DataService.ContinueInitialized(ds1 =>
			{
				ds1.ExecuteAsyncOperation(ds2 =>
				{
					return ds2.DataRepository.MySqlProvider.GetUserMessages(UserID, isArchived: false);
				}, result =>
				{
					UserMessages = result.Result;
					RefreshCurrentMessages();
				}, true, "Laden der Daten ...");
			});
		}

		private void NewMessage()
		{
			// The refresh empties the list and clears CurrentMessage, so the draft must be
			// assigned after it; in the other order the refresh would null the draft.
			CurrentMessageBoxType = MessageBoxType.New;
			RefreshCurrentMessages();

			SelectedRecipient = null;
			CurrentMessage = new UserMessageItem(this, new MES_Messages()
			{
				IsActive = true,
				U_UserID_Sender = UserID,
				IsImportant = false,
				Header = "Neue Nachricht",
				H_Created = DateTime.Now
			}, CurrentUser, false);
		}

		private void OnCurrentMessageChanged()
		{
			var message = CurrentMessage;

			RefreshCommands();
		}

		public override void OnNavigatedTo(NavigationContext navigationContext)
		{
			// CurrentUser must be set before loading, because the query and all box filters use
			// UserID.
			CurrentUser = StatusService.CurrentUser;

			// Hides the current user from the recipient choices. The view evaluates this filter,
			// so UserID is read at filtering time.
			_ = CollectionViewSource.GetDefaultView(RecipientUsers).Filter = item =>
			{
				// Filter eigene Benutzernummer aus
				return ((NewMessageRecipient)item).RecipientUser.U_UserID != UserID;
			};

			LoadUserMessages();
		}

		private void ReadMessage()
		{
			var message = CurrentMessage;

			if (message == null)
			{
				return;
			}

			// Only inbox messages change state, but SaveChanges and the refresh run in any box.
			if (CurrentMessageBoxType == MessageBoxType.Inbox)
			{
				if (message.CurrentRecepient != null)
				{
					message.CurrentRecepient.TY_MES_MessageStateID = (short)MessageState.Read;
					message.CurrentRecepient.H_LastUpdate = DateTime.Now;
				}
			}

			DataService.SaveChanges(result =>
			{
				RefreshCurrentMessages();

				// The refresh built new items and cleared the selection, so the same message is
				// looked up again by id to keep it selected.
				CurrentMessage = CurrentMessages.FirstOrDefault(x => x.Message.MES_MessageID == message.Message.MES_MessageID);
			}, "Markiere Nachricht als gelesen");
		}

		/// <summary>
		/// Called by setters and items whenever something a canExecute predicate reads has changed;
		/// all six commands are re-queried together.
		/// </summary>
		public void RefreshCommands()
		{
			SendMessageCommand.RaiseCanExecuteChanged();
			AddRecipientCommand.RaiseCanExecuteChanged();
			DeleteMessageCommand.RaiseCanExecuteChanged();
			ForwardMessageCommand.RaiseCanExecuteChanged();
			ReplyMessageCommand.RaiseCanExecuteChanged();
			ReadMessageCommand.RaiseCanExecuteChanged();
		}

		private void RefreshCurrentMessages()
		{
			// The old box's items and selection are dropped first. The null assignment also
			// re-runs RefreshCommands.
			CurrentMessages.Clear();
			CurrentMessage = null;

			var allUsers = DataService.DataRepository.U_Users;
			// With no loaded messages, the counters drop to zero and the list stays empty; the box
			// header keeps its previous text.
			if (UserMessages?.Any() == true)
			{
				switch (CurrentMessageBoxType)
				{
					case MessageBoxType.New:
						CurrentMessageBoxHeader = "Neue Nachricht";
						break;

					// Inbox holds messages from someone else that have an active recipient row for
					// the current user with a state numerically below Deleted. A sender id that is
					// null or missing from the repository gives a null Sender.
					case MessageBoxType.Inbox:
						CurrentMessages.AddRange(UserMessages
						.Where(x =>
						{
							// Posteingang: Nachrichten die von einem anderen ausgingen und als Empfänger enthalten sind
							return x.U_UserID_Sender != UserID
							&& x.MES_RecipientsMES_Message.Any(y => y.U_UserID == UserID && y.IsActive && y.TY_MES_MessageStateID < (short)MessageState.Deleted);
						}).Select(x =>
						{
							return new UserMessageItem(this, x, x.U_UserID_Sender.HasValue && allUsers.ContainsKey(x.U_UserID_Sender.Value) ? allUsers[x.U_UserID_Sender.Value] : (U_Users)null, true);
						}));

						CurrentMessageBoxHeader = $"Eingang: ({CurrentMessages.Count})";
						break;

					// Trash applies the same test with the state equal to Deleted. Deactivated
					// recipient rows appear in neither box.
					case MessageBoxType.Trash:
						CurrentMessages.AddRange(UserMessages
						.Where(x =>
						{
							return x.U_UserID_Sender != UserID
							&& x.MES_RecipientsMES_Message.Any(y => y.U_UserID == UserID && y.IsActive && y.TY_MES_MessageStateID == (short)MessageState.Deleted);
						}).Select(x =>
						{
							return new UserMessageItem(this, x, x.U_UserID_Sender.HasValue && allUsers.ContainsKey(x.U_UserID_Sender.Value) ? allUsers[x.U_UserID_Sender.Value] : (U_Users)null, true);
						}));

						CurrentMessageBoxHeader = $"Gelöscht: ({CurrentMessages.Count})";
						break;

					// Sent holds every loaded message the current user sent, with CurrentUser as
					// the sender.
					case MessageBoxType.Sent:
						CurrentMessages.AddRange(UserMessages
						.Where(x =>
						{
							return x.U_UserID_Sender == UserID;
						}).Select(x =>
						{
							return new UserMessageItem(this, x, CurrentUser, true);
						}));

						CurrentMessageBoxHeader = $"Gesendet: ({CurrentMessages.Count})";
						break;
				}

				if (CurrentMessageBoxType != MessageBoxType.New)
				{
					// Picks the newest message of the box, or null when the box is empty. In New,
					// the caller assigns the draft afterwards.
					CurrentMessage = CurrentMessages.OrderByDescending(x => x.Message.H_Created).FirstOrDefault();
				}

				// The counters use the same predicates as the boxes, over all loaded messages, so
				// they hold whichever box is shown. For example, 3 received messages with one
				// marked Deleted, plus 2 sent, give Inbox 2, Trash 1 and Sent 2.
				InboxCount = UserMessages.Count(x =>
						{
							return x.U_UserID_Sender != UserID
							&& x.MES_RecipientsMES_Message.Any(y => y.U_UserID == UserID && y.IsActive && y.TY_MES_MessageStateID < (short)MessageState.Deleted);
						});

				TrashCount = UserMessages.Count(x =>
						{
							return x.U_UserID_Sender != UserID
							&& x.MES_RecipientsMES_Message.Any(y => y.U_UserID == UserID && y.IsActive && y.TY_MES_MessageStateID == (short)MessageState.Deleted);
						});

				SentCount = UserMessages.Count(x =>
						{
							return x.U_UserID_Sender == UserID;
						});
			}
			else
			{
				InboxCount = 0;
				TrashCount = 0;
				SentCount = 0;
			}

			RefreshCommands();
		}

		private void ReplyMessage()
		{
			// Captured before NewMessage replaces CurrentMessage.
			var message = CurrentMessage;

			if (message == null)
			{
				return;
			}

			NewMessage();

			if (CurrentMessage != null)
			{
				CurrentMessage.MessageHeader = "Re: " + message.MessageHeader;
				CurrentMessage.MessageText = Environment.NewLine + Environment.NewLine + Environment.NewLine + "-----------------------------" + Environment.NewLine + "Original Nachricht: " + message.DisplayName + Environment.NewLine + message.MessageText;

				// Empfänger = Sender
				if (message.Sender != null)
				{
					// The original sender becomes the only recipient. RefreshMessageTo is needed
					// because adding to Recipients does not update the "An:" line.
					CurrentMessage.Recipients.Add(new RecipientItem(CurrentMessage, new MES_Recipients()
					{
						U_UserID = message.Sender.U_UserID,
						IsActive = true,
						TY_MES_MessageStateID = (short)MessageState.Uncommitted
					}));

					CurrentMessage.RefreshMessageTo();
				}
			}
		}

		private void SendMessage()
		{
			var message = CurrentMessage;

			if (message == null)
			{
				return;
			}

			// Copies the edited header and text to the entity and adds the message to the context.
			// Each pending recipient row is attached before saving.
			message.Message.Message = message.MessageText;
			message.Message.Header = message.MessageHeader;
			DataService.Context.MES_Messages.Add(message.Message);
			foreach (var item in message.Recipients)
			{
				message.Message.MES_RecipientsMES_Message.Add(item.Recipient);
			}

			DataService.SaveChanges(result =>
			{
				// Adding to the local list lets the Sent box show the new message without a
				// reload. SwitchMessageBox then rebuilds that box, and the message is reselected
				// by id.
				UserMessages.Add(message.Message);
				SwitchMessageBox(MessageBoxType.Sent.ToString());

				CurrentMessage = CurrentMessages.FirstOrDefault(x => x.Message.MES_MessageID == message.Message.MES_MessageID);
			}, "Speichern der Nachricht", "UserMessageVM.SendMessage");
		}

		private void SwitchMessageBox(string box)
		{
			// Enum.Parse throws on a name that matches no MessageBoxType member, so command
			// parameters must be exact member names such as Inbox or Sent.
			CurrentMessageBoxType = (MessageBoxType)Enum.Parse(typeof(MessageBoxType), box);

			RefreshCurrentMessages();
		}

		private UserMessageItem _currentMessage;

		private string _currentMessageBoxHeader;

		private int _inboxCount;

		private NewMessageRecipient _selectedRecipient;

		private int _sentCount;

		private int _trashCount;
	}
}
