<%@ Application Codebehind="Global.asax.cs" Inherits="SAP_API.WebApiApplication" Language="C#" %>
