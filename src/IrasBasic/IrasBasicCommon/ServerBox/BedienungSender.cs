/*
 * Turns a Bedienung into a server box command. The start address of its area becomes form fields,
 * and the command value becomes the argument passed to ServerBoxApi.ExecuteCommand, whose boolean
 * result is returned.
 */
using System;

using System.Collections.Generic;

using System.Threading.Tasks;
using System.Net.Http;
using System.Net.Http.Headers;
using IrasBasic;
using Environment = System.Environment;
using Xamarin.Forms;
using IrasBasic.Api;

namespace IrasBasic.IrasBasicCommon.ServerBox
{
    public class BedienungSender
    {
        private ServerBoxApi callApi;

        public BedienungSender(ServerBoxApi api)
        {
            callApi = api;
        }

        public async Task<bool> Send(Bedienung bedienung)
        {
            var post = new Dictionary<String,String>();
            post.Add("bereich", String.Format("{0}",bedienung.Bereich.From.bmz));
            post.Add("gruppe", String.Format("{0}",bedienung.Bereich.From.gruppe));
            post.Add("melder", String.Format("{0}",bedienung.Bereich.From.melder));
            // Casting through ushort to int sends the type's numeric value rather than its enum
            // name.
            post.Add("typ", String.Format("{0}", (int)(ushort)bedienung.Bereich.From.typ));
            // The command is narrowed to a byte, so values above 255 wrap in the default unchecked
            // context: 300 becomes 44.
            return await callApi.ExecuteCommand(ServerBoxCommand.SendBedienung, String.Format("{0}",(byte)(int)bedienung.Befehl),post);
        }
    }
}
