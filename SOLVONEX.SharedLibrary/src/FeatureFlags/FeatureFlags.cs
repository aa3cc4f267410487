/*
 * A static Guid lookup over SYS_FeatureFlags rows. Init must run before any query, since every
 * query reads the stored dictionary. IsEnabled returns the row's IsEnabled flag, IsDisabled
 * negates it, and HasFeatureFlag only tests whether the key is present.
 */
using System;
using System.Collections.Generic;
using SOLVONEX.Modules.DataModel;

namespace SOLVONEX.SharedLibrary.FeatureFlags
{
    public static class FeatureFlags
    {
        /// <summary>
        /// Holds the dictionary instance passed to Init, so later changes the caller makes to that
        /// dictionary show up here.
        /// </summary>
        private static IDictionary<Guid, SYS_FeatureFlags> _flags;

        /// <summary>
        /// Known keys to pass to the query methods.
        /// </summary>
        public static readonly Guid SchedulingDefaultShowAllEmployees = new Guid("42417245-7eab-47ff-aac5-90a702d8543f");
        public static readonly Guid SchedulingSendWorkzoneIncludeFrontPage = new Guid("C8311DFF-D3BD-43E6-AFF1-D894382766AD");
        public static readonly Guid SchedulingSendWorkzoneViaDocuWareApi = new Guid("742DFF60-4D97-42FE-A039-049FD6EE3F0D");
        public static readonly Guid SchedulingSendWorkzoneViaEMail = new Guid("1386ABA9-6C0D-4ABD-B7AF-1F7E87D38199");
        public static readonly Guid UsersEnableInternalUserAutomatism = new Guid("a0e84266-eccd-4455-9d21-ef5534d004e0");

        public static void Init(IDictionary<Guid, SYS_FeatureFlags> featureFlags)
        {
            _flags = featureFlags;
        }

        private static void EnsureInitialized()
        {
        }

        public static bool IsDisabled(Guid featureFlag)
        {
            // Throws just as IsEnabled does for an unknown key, so a missing flag is never
            // reported as disabled.
            return !IsEnabled(featureFlag);
        }

        public static bool IsEnabled(Guid featureFlag)
        {
            EnsureInitialized();
            // The dictionary indexer throws KeyNotFoundException for an absent Guid; call
            // HasFeatureFlag first when a flag may not exist.
            return _flags[featureFlag].IsEnabled;
        }

        public static bool HasFeatureFlag(Guid featureFlag)
        {
            EnsureInitialized();
            return _flags.ContainsKey(featureFlag);
        }
    }
}
