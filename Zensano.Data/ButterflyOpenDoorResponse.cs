/*
 * Reply to an open-door call: id, type, and attributes with a creation time and guid. No JSON name
 * attributes are set, so key binding follows the serializer settings.
 */
using System;

namespace Zensano.Data
{
    public class AttributesDto
    {
        public DateTime CreatedAt { get; set; }
        public string Guid { get; set; }
    }

    public class ButterflyOpenDoorResponse
    {
        public ButterflyOpenDoorResponseData Data { get; set; }
    }

    public class ButterflyOpenDoorResponseData
    {
        public AttributesDto Attributes { get; set; }
        public string Id { get; set; }
        public string Type { get; set; }
    }
}
