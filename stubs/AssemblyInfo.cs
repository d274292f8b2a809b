// Stand-in for the Welririx framework (the product's host, not to be had here): lets the tests run the host's part.
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("Welririx.Billing.Tests")]
