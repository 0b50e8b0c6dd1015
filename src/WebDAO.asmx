<%@ WebService Language="C#" CodeBehind="WebDAO.asmx.cs" Class="WSWebDAO.WebServiceDAO" %>
