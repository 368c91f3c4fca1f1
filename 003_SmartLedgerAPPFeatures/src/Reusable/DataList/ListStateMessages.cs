namespace SmartLedgerAPP.Features.Reusable.DataList
{
    /// <summary>
    /// The single source of the Burmese copy shown by a grid/list empty placeholder.
    /// "No records" (plain) and "no search results" (searching, nothing matched) differ,
    /// because the recovery action differs: clear the search vs. add the first one.
    /// A failed fetch gets its own retry-able line.
    /// </summary>
    public static class ListStateMessages
    {
        /// <summary>No data exists and nothing is filtering. No CTA — the View owns it.</summary>
        public const string NoRecords = "မှတ်တမ်း မရှိသေးပါ။";

        /// <summary>A search is applied and matched nothing.</summary>
        public const string NoSearchResults = "ရှာဖွေမှုနှင့် ကိုက်ညီသော မှတ်တမ်း မတွေ့ပါ။";

        /// <summary>The load was attempted and failed — say so and invite a retry.</summary>
        public const string LoadFailed = "ဒေတာ ရယူ၍မရပါ။ ပြန်လည်ကြိုးစားပါ။";

        /// <summary>
        /// Resolves the placeholder copy for the current state: a failed load says so;
        /// otherwise a blank applied search reads as no-data and a real applied search
        /// reads as no-search-results. <paramref name="appliedSearch"/> is the page
        /// setting's search value — what was sent to the server — not merely what is
        /// typed in the box.
        /// </summary>
        public static string For(bool loadFailed, string? appliedSearch = null)
        {
            // Failure is checked first, so a search whose fetch failed shows LoadFailed rather
            // than NoSearchResults.
            if (loadFailed) return LoadFailed;
            // A null, empty or whitespace-only search counts as no search and gives NoRecords. Any
            // other applied search gives NoSearchResults.
            return string.IsNullOrWhiteSpace(appliedSearch) ? NoRecords : NoSearchResults;
        }
    }
}
