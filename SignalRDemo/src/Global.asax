<%@ Application Codebehind="Global.asax.cs" Inherits="SignalRDemo.Global" Language="C#" %>
