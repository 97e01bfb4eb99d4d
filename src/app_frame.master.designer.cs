namespace app
{
    public partial class app_frame
    {
        protected global::System.Web.UI.WebControls.Literal ltrl_logo;
        protected global::System.Web.UI.WebControls.Label lbl_user_name;
        protected global::System.Web.UI.WebControls.Menu mn_main;
        protected global::System.Web.UI.WebControls.Menu mn_recentvisit;
        protected global::System.Web.UI.WebControls.Literal quicklink;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl ql;
        protected global::System.Web.UI.WebControls.Literal ltaccordian;
        protected global::System.Web.UI.WebControls.Literal embed_code_literal;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl feedbackdivtrigger;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl div_feedback;
        protected global::System.Web.UI.WebControls.LinkButton LinkButton1;
        protected global::System.Web.UI.WebControls.LinkButton LinkButton2;
        protected global::System.Web.UI.WebControls.LinkButton LinkButton3;
        protected global::AjaxControlToolkit.CollapsiblePanelExtender CollapsiblePanelExtender1;
    }
}
