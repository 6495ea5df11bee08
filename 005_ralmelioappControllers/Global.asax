<%@ Application Inherits="ralmelio.app.MvcApplication" Language="C#" %>
