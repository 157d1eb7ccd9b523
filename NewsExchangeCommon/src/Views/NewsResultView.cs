namespace NewsExchangeCommon.Views
{
    /// <summary>
    /// A search result row: the same row as the news list's.
    /// </summary>
    public class NewsResultView : NewsItemView
    {
    }
}
