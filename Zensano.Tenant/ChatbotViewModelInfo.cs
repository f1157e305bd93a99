/*
 * Holds a chatbot navigation target: view model type, tab name, payload, confirmation flag and
 * page name.
 */
using System;

namespace Zensano.Tenant
{
    public class ChatbotViewModelInfo
    {
        public Type ViewModelType { get; set; }

        public string PageTab { get; set; }

        public object Data { get; set; }

        public bool RequireConfirmation { get; set; }

        public string PageName { get; set; }
    }
}
