<%@ Application Codebehind="Global.asax.cs" Inherits="WebAPI_RC1.WebApiApplication" Language="C#" %>
