/*
 * Holds the JSON shape exchanged by the ctrlevnt_fetch action: a source control's values plus
 * targets whose value the handler fills.
 */
using System.Collections.Generic;
using System.Web;

public class DataFetchInfo
{
    public List<target> targets;
    public FetchSource source;
}

public class target
{
    public string TableName;
    public string FieldName;
    public string value;
}
public class FetchSource
{
    public string PageId;
    public string ControlId;
    public string value;
    public string hvalue;
}
