<%@ Application Codebehind="Global.asax.cs" Inherits="ExtendingMVC.MvcApplication" Language="C#" %>
