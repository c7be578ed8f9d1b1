using System.IO;
using System.Runtime.Serialization;

namespace Event_File_Reader_9_2
{
    public static class DeepCloneClass
    {
        /// <summary>
        /// Copies an object by writing it to memory using data contract serialization
        /// </summary>
        /// <typeparam name="T">Type T of object to deep-copy</typeparam>
        /// <param name="obj">Object to copy</param>
        /// <returns>The deep-copied object</returns>
        public static T DeepClone<T>(T obj)
        {
            using (var ms = new MemoryStream())
            {
                // preserveObjectReferences is true, so shared references and cycles survive the
                // copy. T must be serializable by DataContractSerializer.
                var serializer = new DataContractSerializer(typeof(T), null, int.MaxValue, false, true, null);
                serializer.WriteObject(ms, obj);
                ms.Position = 0;

                return (T)serializer.ReadObject(ms);
            }
        }
    }
}
