// An example of the client library: adds, lists, finds and deletes an author and a publisher on the
// server named by MERCURY_BASE_URL, with the key in MERCURY_API_KEY (see the README).
using KadSchooling.Dtos;
using KadSchooling.Models;
using MercuryClient.Data;
using MercuryClient.Repos;

// A new State reads the server address from MERCURY_BASE_URL when it is constructed.
var client = new Client(new HttpClient(), new State());
var authors = new ClientAuthor(client);
var publishers = new ClientPublisher(client);

var added = await authors.AddAsync(new Author { Name = "Rudo Moyo" });
Console.WriteLine($"Added author: {added.IsSuccess} {added.Model}");
// Last with a predicate throws if no author matches, for example if the add failed. It takes the
// last match in case same-named authors already exist.
var author = (await authors.GetAuthorsAsync()).Last(x => x.Name == "Rudo Moyo");
Console.WriteLine("Authors: " + string.Join(", ", (await authors.GetAuthorsAsync()).Select(x => $"{x.Id} {x.Name}")));
// Looks up by the id read from the list rather than from the added object.
Console.WriteLine($"Found author {author.Id}: {(await authors.GetAuthorAsync(author.Id)).Name}");
// The listing that follows shows whether the author is gone.
Console.WriteLine($"Deleted author: {(await authors.DeleteAsync(author.Id)).IsSuccess}");
Console.WriteLine("Authors: " + string.Join(", ", (await authors.GetAuthorsAsync()).Select(x => $"{x.Id} {x.Name}")));

added = await publishers.AddAsync(new Publisher { Name = "Kopje Books" });
Console.WriteLine($"Added publisher: {added.IsSuccess} {added.Model}");
var publisher = (await publishers.GetPublishersAsync()).Last(x => x.Name == "Kopje Books");
Console.WriteLine("Publishers: " + string.Join(", ", (await publishers.GetPublishersAsync()).Select(x => $"{x.Id} {x.Name}")));
// Name is read with ?., so a null result prints an empty name.
Console.WriteLine($"Found publisher {publisher.Id}: {(await publishers.GetPublisherAsync(publisher.Id))?.Name}");
Console.WriteLine($"Deleted publisher: {(await publishers.DeleteAsync(publisher.Id)).IsSuccess}");
Console.WriteLine("Publishers: " + string.Join(", ", (await publishers.GetPublishersAsync()).Select(x => $"{x.Id} {x.Name}")));
