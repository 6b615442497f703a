using System.ServiceModel;
using Ragtime.Runtime;

namespace Ragtime.Example.Services
{
	[ServiceContract(Namespace = "http://ragtime.example/")]
	public interface ICalculator
	{
		[OperationContract]
		int Add(int a, int b);
	}

	/// <summary>An example SOAP service: served at /example/calculator.asmx, its WSDL at ?wsdl.</summary>
	[SoapService("/example/calculator.asmx")]
	public class Calculator : ICalculator
	{
		public int Add(int a, int b) => a + b;
	}
}
