<%@ Application Codebehind="Global.asax.cs" Inherits="Sammmvc.MvcApplication" Language="C#" %>
