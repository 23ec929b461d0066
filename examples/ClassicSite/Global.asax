<%@ Application Language="C#" Inherits="ClassicSite.Global" %>
