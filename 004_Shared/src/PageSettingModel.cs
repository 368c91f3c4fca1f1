namespace Shared
{
    /// <summary>
    /// Paging, sorting and search options of a list request. PageNo starts at 1.
    /// </summary>
    public class PageSettingModel
    {
        public int PageNo { get; set; } = 1;
        public int PageSize { get; set; } = 10;
        public int SkipCount { get; set; }
        public string? SortColumn { get; set; }
        public string? SortColumnDirection { get; set; }
        public string? SearchValue { get; set; }
        public string? SearchColumn { get; set; }
    }

    /// <summary>
    /// One page of a list as the desktop keeps it.
    /// </summary>
    public class PagedResult<T>
    {
        public List<T> Items { get; set; } = new();
        public int TotalCount { get; set; }
    }
}
