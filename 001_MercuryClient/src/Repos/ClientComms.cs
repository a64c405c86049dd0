/*
 * Sends a Mail model by posting it to comms on the shared Data.Client; the caller gets no result
 * value back.
 */
namespace MercuryClient.Repos
{
    public class ClientComms : KadSchooling.Interfaces.ICommunication
    {
        Data.Client data;

        public ClientComms(Data.Client client)
        {
            data = client;
        }

        public async Task SendMailAsync(KadSchooling.Models.Mail mail)
        {
            await data.PostAsync("comms", mail);
        }
    }
}
