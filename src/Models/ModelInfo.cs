/*
 * Property names serve directly as JSON keys, and size stays a raw JsonElement, so any JSON value
 * fits there.
 */
using System.Text.Json;

namespace GalraTia.Models
{
public class ModelInfo
{
	public string name { get; set; }
	public JsonElement size { get; set; }
	public string parameter_size { get; set; }
	public string modified_at { get; set; }
	public string digest { get; set; }
	public string tag { get; set; }
}
}
