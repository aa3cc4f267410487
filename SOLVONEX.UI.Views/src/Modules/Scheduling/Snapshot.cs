/*
 * Records pending Entity Framework changes for one month schedule into a JSON file named after the
 * user and month schedule, so they can be read back later. Create a snapshot with its IDs, which
 * fixes FileName and creates the folder. Then feed tracked entries through ApplyUnsavedChanges,
 * which sorts their current property values into month, zone, weekday and day buckets.
 * WriteSnapshot saves the file. LoadSnapshot reads it back from the same two IDs, and
 * DeleteSnapshot removes it. File errors in these three methods are logged through the service
 * locator's ILogger and are not rethrown.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using SOLVONEX.Modules.DataModel;
using SOLVONEX.SharedLibrary.LegacyServiceLocation;
using Microsoft.EntityFrameworkCore.ChangeTracking;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;

namespace SOLVONEX.UI.Views.Modules.Scheduling
{
    public class SnapshotWeek
    {
        public long DayOfWeek { get; set; }

		public Dictionary<string, object> WeekData { get; set; } = new();
	}

	public class SnapshotDay
    {
        public long Day { get; set; }

		public Dictionary<string, object> DayData { get; set; } = new();
	}

	public class SnapshotZone
	{
		public long ZoneScheduleID { get; set; }

		public Dictionary<string, object> ZoneData { get; set; } = new();
		/// <summary>
		/// WeekSchedules is keyed by the entity's DayOfWeek and DaySchedules by its Day, so each
		/// weekday or day holds at most one bucket per zone.
		/// </summary>
		public Dictionary<long, SnapshotWeek> WeekSchedules { get; set; } = new();
		public Dictionary<long, SnapshotDay> DaySchedules { get; set; } = new();
	}

	public class SnapshotMonth
	{
		public Dictionary<string, object> MonthData { get; set; } = new();
	}

    public class Snapshot
    {
        /// <summary>
        /// Timestamp uses local time, and building FileName creates the snapshot folder as a side
        /// effect.
        /// </summary>
        public Snapshot(long userID, long monthScheduleID, long objectID, long month, long year)
            : this()
        {
            UserID = userID;
            MonthScheduleID = monthScheduleID;
            ObjectID = objectID;
            Month = month;
            Year = year;
            Timestamp = DateTime.Now;
            FileName = BuildFileName(UserID, MonthScheduleID);
        }

        /// <summary>
        /// Json.NET uses this public parameterless constructor when LoadSnapshot deserializes, so
        /// the containers exist even if the JSON omits them.
        /// </summary>
        public Snapshot()
        {
            MonthSchedule = new SnapshotMonth();
            ZoneSchedules = new Dictionary<long, SnapshotZone>();
        }
        public string FileName { get; set; }

        /// <summary>
        /// IsStored is not written to JSON, so a snapshot returned by LoadSnapshot reads false
        /// until WriteSnapshot succeeds on it.
        /// </summary>
        [JsonIgnore]
        public bool IsStored { get; set; }
        public long Month { get; set; }
        public SnapshotMonth MonthSchedule { get; set; }
        public long MonthScheduleID { get; set; }
        public long ObjectID { get; set; }
        public DateTime Timestamp { get; set; }

        public long UserID { get; set; }

        public long Year { get; set; }

        public Dictionary<long, SnapshotZone> ZoneSchedules { get; set; }
        /// <summary>
        /// Entries of any other entity type fall through the switch and are ignored.
        /// </summary>
        public void ApplyUnsavedChanges(List<EntityEntry> unsavedChanges)
        {
            foreach (EntityEntry entry in unsavedChanges)
            {
                switch (entry.Entity)
                {
                    case S_MonthSchedules monthSchedule:
                        {
                            // The month row is matched by Month, Year and object ID rather than by
                            // MonthScheduleID.
                            if (monthSchedule.Month == Month && monthSchedule.Year == Year &&
                                monthSchedule.C_ObjectID == ObjectID)
                                MonthSchedule.MonthData.AddRange(DataForEntry(entry));
                            break;
                        }
                    case S_ZoneSchedules zoneSchedule:
                        {
                            // Inside the switch, continue skips straight to the next entry in the
                            // foreach.
                            if (zoneSchedule.S_MonthScheduleID !=
                                MonthScheduleID)
                                continue;
                            if (!ZoneSchedules.ContainsKey(zoneSchedule.S_ZoneScheduleID))
                                ZoneSchedules[zoneSchedule.S_ZoneScheduleID] = new SnapshotZone
								{
									ZoneScheduleID = zoneSchedule.S_ZoneScheduleID
								};
                            ZoneSchedules[zoneSchedule.S_ZoneScheduleID].ZoneData.AddRange(DataForEntry(entry));
                            break;
                        }
                    // Week and day entries are not checked against MonthScheduleID. Their zone
                    // bucket is created on demand, so a zone can exist with an empty ZoneData.
                    case S_WeekDaySchedules weekSchedule:
                        {
                            if (!ZoneSchedules.ContainsKey(weekSchedule.S_ZoneScheduleID))
                                ZoneSchedules[weekSchedule.S_ZoneScheduleID] =new SnapshotZone
								{
									ZoneScheduleID = weekSchedule.S_ZoneScheduleID
								};
							SnapshotZone zoneSchedule = ZoneSchedules[weekSchedule.S_ZoneScheduleID];
                            if (!zoneSchedule.WeekSchedules.ContainsKey(weekSchedule.DayOfWeek))
                                zoneSchedule.WeekSchedules[weekSchedule.DayOfWeek] = new SnapshotWeek
								{
									DayOfWeek = weekSchedule.DayOfWeek
								};
							zoneSchedule.WeekSchedules[weekSchedule.DayOfWeek].WeekData.AddRange(DataForEntry(entry));
                            break;
                        }
                    case S_DaySchedules daySchedule:
                        {
                            if (!ZoneSchedules.ContainsKey(daySchedule.S_ZoneScheduleID))
                                ZoneSchedules[daySchedule.S_ZoneScheduleID] = new SnapshotZone
								{
									ZoneScheduleID = daySchedule.S_ZoneScheduleID
								};
							SnapshotZone zoneSchedule = ZoneSchedules[daySchedule.S_ZoneScheduleID];
                            if (!zoneSchedule.DaySchedules.ContainsKey(daySchedule.Day))
                                zoneSchedule.DaySchedules[daySchedule.Day] = new SnapshotDay
								{
									Day = daySchedule.Day
								};
							zoneSchedule.DaySchedules[daySchedule.Day].DayData.AddRange(DataForEntry(entry));
                            break;
                        }
                }
            }
        }

        /// <summary>
        /// For example, user 7 and month schedule 42 give
        /// "&lt;AppData&gt;\SOLVONEX.Scheduling\Snapshots\7-42.snapshot".
        /// </summary>
        private static string BuildFileName(long userID, long monthScheduleID)
        {
            var appDataPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
            var programmFolderPath = "SOLVONEX.Scheduling";
            var snapshotFolder = "Snapshots";
            var fullPath = Path.Combine(appDataPath, programmFolderPath, snapshotFolder);
            
            // Creating the folder up front lets WriteSnapshot write into it without first checking
            // the path.
            var di = new DirectoryInfo(fullPath);
            if (!di.Exists)
            {
                di.Create();
            }

            return Path.Combine(fullPath, $"{userID}-{monthScheduleID}.snapshot");
        }

        /// <summary>
        /// Takes CurrentValue, so the snapshot holds the edited values, keyed by each property's
        /// model name.
        /// </summary>
        private static IEnumerable<KeyValuePair<string, object>> DataForEntry(EntityEntry entry) =>
            entry.Properties.ToDictionary(x => x.Metadata.Name, x => x.CurrentValue);

        public void DeleteSnapshot()
        {
            try
            {
                // A failure, such as a locked file, is logged with the file name and swallowed, so
                // callers get no signal.
                File.Delete(FileName);
            }
            catch (Exception ex)
            {
                var logger = ServiceLocator.Current.GetInstance<ILogger>();
                logger.LogError(ex, $"[Snapshot] Could not delete snapshot '{FileName}'");
            }
        }

        /// <summary>
        /// The path is rebuilt from the IDs, so it does not depend on any FileName stored inside
        /// the JSON.
        /// </summary>
        public static Snapshot LoadSnapshot(long userID, long monthScheduleID)
        {
            var fileName = BuildFileName(userID, monthScheduleID);
            try
            {
                if (File.Exists(fileName))
                {
                    var rawSnapshot = File.ReadAllText(fileName);
                    return JsonConvert.DeserializeObject<Snapshot>(rawSnapshot);
                }
            }
            catch (Exception ex)
            {
                var logger = ServiceLocator.Current.GetInstance<ILogger>();
                logger.LogError(ex, $"[Snapshot] Could not load snapshot '{fileName}'");
            }
            // Reached when the file is missing or when reading or deserializing failed, so callers
            // must handle null.
            return null;
        }

        public string Serialize() =>
            JsonConvert.SerializeObject(this);

        /// <summary>
        /// Overwrites any earlier snapshot for the same user and month schedule.
        /// </summary>
        public void WriteSnapshot()
        {
            try
            {
                var rawSnapshot = Serialize();
                File.WriteAllText(FileName, rawSnapshot);
                // IsStored is set only after the write succeeds. If the write fails, it keeps its
                // previous value.
                IsStored = true;
            }
            catch (Exception ex)
            {
                var logger = ServiceLocator.Current.GetInstance<ILogger>();
                logger.LogError(ex, $"[Snapshot] Could not write snapshot '{FileName}'");
            }
        }
    }


}
