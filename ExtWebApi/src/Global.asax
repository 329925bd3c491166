<%@ Application Codebehind="Global.asax.cs" Inherits="ExtWebApi.WebApiApplication" Language="C#" %>
