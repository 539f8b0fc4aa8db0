<%@ Application Codebehind="Global.asax.cs" Inherits="Edificar10.WebApiApplication" Language="C#" %>
