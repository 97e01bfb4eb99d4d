/*
 * Searches a control tree depth first and returns the first control whose ID equals id, checking
 * each control before its children, or null.
 */
using System.Web.UI;

public class DynamicDisplayI
{
    public Control FindControl(ControlCollection controls, string id)
    {
        foreach (Control _oCtrl in controls)
        {
            if (_oCtrl.ID == id)
            {
                return _oCtrl;
            }
            Control _rtn = FindControl(_oCtrl.Controls, id);
            if (_rtn != null)
            {
                return _rtn;
            }
        }
        return null;
    }
}
