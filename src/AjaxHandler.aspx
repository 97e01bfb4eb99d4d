<%@ Page Language="C#" AutoEventWireup="true" Inherits="mb_AjaxHandler" %>
