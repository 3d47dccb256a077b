/*
 * Kinds of captured media, with explicit integer values.
 */
namespace elleDor.Common
{
	public enum MediaType { Photo=0,Signature=1}
}
