<%@ Application Inherits="ralmelio.api.WebApiApplication" Language="C#" %>
