/*
 * Exercises AjaxHandler.aspx over HTTP by query string: bind lookups, control-event fetch,
 * category JSON and report source lists. Each result is compared against exact or leading output
 * from the site's data.
 */
using Xunit;

public class AjaxHandlerTests
{
    /// <summary>
    /// Each call uses a fresh Site, so no session or cookie carries over between calls.
    /// </summary>
    static Task<string> Ajax(string query) => Site.Get("AjaxHandler.aspx?" + query);

    /// <summary>
    /// The source control has a value and the one target has an empty value, which the handler is
    /// expected to fill from the matching row.
    /// </summary>
    const string Fetch = "{\"targets\":[{\"TableName\":\"customer\",\"FieldName\":\"city\",\"value\":\"\"}],\"source\":{\"PageId\":\"customer_pg\",\"ControlId\":\"customer_name\",\"value\":\"Alpine Foods\",\"hvalue\":\"\"}}";

    [Fact]
    public async Task BindListsTextsStartingWithValueUpToLimit()
    {
        // Prefix Al matches three texts in text order, and limit=2 keeps the first two.
        Assert.Equal("[ { \"label\":\"Alpha Traders\", \"value\" : \"Alpha Traders\"},{ \"label\":\"Alpine Foods\", \"value\" : \"Alpine Foods\"},{ \"label\":\"Altair Books\", \"value\" : \"Altair Books\"} ]",
            await Ajax("action=bnd&bndid=bnd_customer&val=Al"));
        Assert.Equal("[ { \"label\":\"Alpha Traders\", \"value\" : \"Alpha Traders\"},{ \"label\":\"Alpine Foods\", \"value\" : \"Alpine Foods\"} ]",
            await Ajax("action=bnd&bndid=bnd_customer&val=Al&limit=2"));
    }

    /// <summary>
    /// An unknown bind id yields an empty body, not an empty JSON list.
    /// </summary>
    [Fact]
    public async Task UnknownBindGivesNothing() => Assert.Equal("", await Ajax("action=bnd&bndid=nosuch&val=Al"));

    [Fact]
    public async Task ControlEventFetchFillsTargetFromSelectedRow()
    {
        // Only the target's value changes; the rest is echoed as sent.
        Assert.Equal(Fetch.Replace("\"city\",\"value\":\"\"", "\"city\",\"value\":\"Mumbai\""), await Ajax("action=ctrlevnt_fetch&data=" + Uri.EscapeDataString(Fetch)));
    }

    /// <summary>
    /// Unparseable data comes back verbatim.
    /// </summary>
    [Fact]
    public async Task ControlEventFetchReturnsBadJsonUnchanged() => Assert.Equal("{bad", await Ajax("action=ctrlevnt_fetch&data=%7Bbad"));

    [Fact]
    public async Task CategoryHeaderCountsEachCategory()
    {
        // One entry per category value, with count as a number.
        Assert.Equal("{\"Data\":[{\"category\":\"Retail\",\"count\":3},{\"category\":\"Wholesale\",\"count\":2}]}",
            await Ajax("action=CV&mode=CVH&PageSetId=PS1&pagedetails=customer_pg&CategoryField=category"));
    }

    [Fact]
    public async Task CategoryItemsListRowsOfOneCategory()
    {
        Assert.Equal("{\"Data\":[{\"af_row_id\":\"c2\",\"customer_name\":\"Alpine Foods\",\"city\":\"Mumbai\",\"category\":\"Wholesale\"},{\"af_row_id\":\"c4\",\"customer_name\":\"Bright Tools\",\"city\":\"Delhi\",\"category\":\"Wholesale\"}]}",
            await Ajax("action=CV&mode=CVI&PageSetId=PS1&pagedetails=customer_pg&CategoryField=category&CategoryStorageValue=Wholesale"));
    }

    [Fact]
    public async Task CategoryOtherModeOrUnknownPageHasNoRecords()
    {
        // A mode other than CVH or CVI, or an unknown pageset, gives No Records.
        Assert.Equal("{\"Data\":\"No Records\"}", await Ajax("action=CV&mode=CVX&PageSetId=PS1&pagedetails=customer_pg&CategoryField=category"));
        Assert.Equal("{\"Data\":\"No Records\"}", await Ajax("action=CV&mode=CVH&PageSetId=PS9&pagedetails=customer_pg&CategoryField=category"));
    }

    [Fact]
    public async Task ReportSourceListsBindKeysAndTexts()
    {
        // StartsWith pins only the first rows; keys are bind values and vals are bind texts.
        Assert.StartsWith("[ { \"key\":\"c1\", \"val\" : \"Alpha Traders\"},{ \"key\":\"c2\", \"val\" : \"Alpine Foods\"}", await Ajax("action=rpt_src_fil&data=ctr1"));
    }

    [Fact]
    public async Task ReportSourceOfUnboundControlListsItsColumn()
    {
        // Without a bind, the column's own values serve as both key and val.
        Assert.StartsWith("[ { \"key\":\"Pune\", \"val\" : \"Pune\"},{ \"key\":\"Mumbai\", \"val\" : \"Mumbai\"}", await Ajax("action=rpt_src_fil&data=ctr2"));
    }
}
