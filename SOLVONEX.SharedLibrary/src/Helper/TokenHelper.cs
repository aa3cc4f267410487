/*
 * Builds a display line for a token from a label chosen by TokenType, the token's time and the
 * name stored under the token id.
 */
using System;
using SOLVONEX.SharedLibrary.Extensions;
using SOLVONEX.SharedLibrary.LegacyServiceLocation;
using SOLVONEX.SharedLibrary.Services;
using Microsoft.Extensions.Logging;

namespace SOLVONEX.SharedLibrary.Helper
{
    public static class TokenHelper
    {
        public static string GetTokenString(DateTime? tokenTime, int? tokenID, TokenType tokenType = TokenType.Updated)
        {
            // Resolved through the service locator on every call, so the repository must already
            // be registered.
            var tokenRepository = ServiceLocator.Current.GetInstance<IDataService>().DataRepository.U_Tokens;
            var tokenTypeString = string.Empty;
            // A TokenType without a case leaves the label empty.
            switch (tokenType)
            {
                case TokenType.Created:
                    tokenTypeString = "erstellt";
                    break;
                case TokenType.Updated:
                    tokenTypeString = "zuletzt aktualisiert";
                    break;
                case TokenType.Approved:
                    tokenTypeString = "freigegeben";
                    break;
            }


            // When the time or the id is missing, only the label and the fallback text are
            // returned.
            if (tokenTime != null && tokenID != null)
            {
                // If the repository is null or the id is absent, the fallback name is used and no
                // exception is thrown.
                string t = tokenRepository != null && tokenRepository.ContainsKey(tokenID.Value) ? tokenRepository[tokenID.Value] : "unbekannt";
                // Prints an abbreviated weekday, the date as dd.MM.yyyy and a 24-hour time, using
                // the current culture's names.
                return
                    $"{tokenTypeString}: {tokenTime.Value:ddd., dd.MM.yyyy} um {tokenTime.Value:HH:mm:ss} Uhr von '{t}'";
            }

            return $"{tokenTypeString}: unbekannt";
        }
    }
}
