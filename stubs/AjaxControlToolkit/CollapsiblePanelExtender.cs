// Stand-in for the AjaxControlToolkit package, which NuGet does not serve here: only what app_frame uses.
// A collapsed extender hides its target control; the toolkit's client-side animation is not rebuilt.
using System;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace AjaxControlToolkit
{
    public class CollapsiblePanelExtender : Control
    {
        public string TargetControlID { get; set; }

        public bool Collapsed { get; set; }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            WebControl target = NamingContainer.FindControl(TargetControlID) as WebControl;
            if (Collapsed && target != null)
            {
                target.Style["display"] = "none";
            }
        }
    }
}
