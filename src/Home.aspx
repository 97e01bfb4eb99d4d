<%@ Page Language="C#" AutoEventWireup="true" MasterPageFile="~/app_frame.master" Inherits="Home" %>
<asp:Content ContentPlaceHolderID="main" runat="server">Home</asp:Content>
