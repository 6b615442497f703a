/*
 * Entry point that passes the command-line arguments to a new Ragtime.Web.Application's Run.
 */
using Ragtime.AspNet;
using Ragtime.Web;
using Microsoft.AspNetCore.Mvc;


public class WebApplication {
    public static void Main(string[] args) {
        new Ragtime.Web.Application().Run(args);
    }
}
