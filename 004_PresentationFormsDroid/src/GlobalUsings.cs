// Setup.cs imports System.Net, whose AuthenticationManager would otherwise clash with the app's.
global using AuthenticationManager = Presentation.Forms.Business.AuthenticationManager;
