/*
 * An object that carries an integer Index, which callers can both read and set.
 */
namespace SettlersEngine
{
   public interface IIndexedObject
   {
       int Index { get; set; }
   }
}
