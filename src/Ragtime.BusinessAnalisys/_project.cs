using System.Reflection;
[assembly: AssemblyVersionAttribute("3.6.17.0")]
[assembly: Ragtime.ProgramAttribute("5059c5a4-5709-4ba6-ab52-de7e517c345e")]
[assembly: AssemblyConfigurationAttribute("Release")]
[assembly: AssemblyFileVersionAttribute("3.6.17.0")]
[assembly: AssemblyInformationalVersionAttribute("3.6.17.0")]
