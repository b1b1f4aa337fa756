using System;
namespace viewer.model
{
    /// <summary>
	/// Esta classe é usada para fazer o parser de parâmetros para a 
	/// volta de completar a Qualificação.
	/// O parser ocorre de um JSON recebido do servidor.
	/// </summary>
    public class ReqDataQualAndFirstLap

    {

        /// <summary>
        /// Lista de objetos do tipo MQualificationUser para a prova atual ou null se ainda não há resultado nem tentativa.
        /// Lista ordenada por tempo mais rápido em primeiro, ou por nulo.
        /// Se não houver valor retornado, será nulo ou vazio.
        /// </summary>
        [LitJson.JsonMapper.Include]
        private MQualificationUser[] qual;

        /// <summary>
		/// Se não houver valor retornado, será nulo.
        /// Ultima volta completa do usuário na tentativa atual do evento.
        /// </summary>
        [LitJson.JsonMapper.Include]
        private MLap lap;

        public ReqDataQualAndFirstLap()
        {
            qual = null;
            lap = null;
        }

        /// <summary>
        /// Return array of objects of type MQualificationUser ordered by fastest time
        /// </summary>
        public MQualificationUser[] getQualifications()
        {
            // Sorts in place once and caches the result until setQualifications gives a new array.
            if (!sorted && qual != null)
            {
                sorted = true;
                // Ascending by qualification time, fastest first; equal times compare as 0 and
                // Array.Sort is unstable, so their order is not kept. Any null entry would throw
                // here.
                Array.Sort(qual, (MQualificationUser v1, MQualificationUser v2) =>
                {
                    float v1q = v1.getQualificationtime();
                    float v2q = v2.getQualificationtime();
                    if (v1q > v2q)
                        return 1;
                    else if (v1q < v2q)
                        return -1;
                    return 0;
                });
            }
            return this.qual;
        }

        /// <summary>
        /// Not serialized; reset by setQualifications.
        /// </summary>
        bool sorted = false;

        public void setQualifications(MQualificationUser[] qualifications)
        {
            this.qual = qualifications;
            this.sorted = false;
        }

        public MLap getFirstLap()
        {
            return lap;
        }

        public void setLap(MLap lap)
        {
            this.lap = lap;
        }

    }
}
