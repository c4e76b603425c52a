<%@ Application Inherits="Algebra.Global" %>
