namespace viewer.model
{
    /// <summary>
    /// Esta classe é usada para fazer o parser da volta de um veículo.
    /// O parser ocorre de um JSON recebido do servidor.
    /// </summary>
    public class MVehicleLap
    {

        /// <summary>
        /// Tempo da volta em segundos (opcional).
        /// </summary>
        [LitJson.JsonMapper.Include]
        private float time;

        /// <summary>
        /// Param opcional Posição de largada do veículo
        /// </summary>
        [LitJson.JsonMapper.Include]
        private int startPosition;

        /// <summary>
        /// Tempo da volta em milisegundos.
        /// </summary>
        [LitJson.JsonMapper.Include]
        private int timeMillisec;

        /// <summary>
        /// Identificador único do usuário que correu com o veículo.
        /// </summary>
        [LitJson.JsonMapper.Include]
        private int userId;

        /// <summary>
        /// Quando diferente de 0, é o valor do bonus que o motorista ganhou neste giro.
        /// </summary>
        [LitJson.JsonMapper.Include]
        private double bonus;

        /// <summary>
        /// Quando TRUE, significa que este giro o motorista ativou o bonus do power-up
        /// </summary>
        [LitJson.JsonMapper.Include]
        private bool bonusActivated;

        /// <summary>
        /// Comportamento que indica se o giro foi seguro ou rápido
        /// </summary>
        [LitJson.JsonMapper.Include]
        private int behavior;

        [LitJson.JsonMapper.Include]
        private bool behChanged;

        public MVehicleLap()
        {
        }

        /// <summary>
        /// The second argument is stored as the user id, not as a vehicle id.
        /// </summary>
        public MVehicleLap( float time, int vehicleid)
        {
            this.time = time;
            // Truncates toward zero, so 1.2345 s gives 1234 ms; a negative time truncates toward
            // zero too.
            this.timeMillisec = (int)(time * 1000);
            this.userId = vehicleid;
        }

        public int getUserId()
        {
            return this.userId;
        }

        public float getTime()
        {
            // A zero time is treated as unset and rebuilt from the milliseconds, e.g. 83456 ms
            // gives 83.456 s; a real lap of exactly 0 is indistinguishable from missing.
            if (this.time == 0)
                this.time = this.timeMillisec / 1000f;
            return this.time;
        }

        public int getStartPosition()
        {
            return this.startPosition;
        }

        public void setTime(float time )
        {
            this.time = time;
        }

        public void setStartPosition(int vehicleStartGridPosition )
        {
            this.startPosition = vehicleStartGridPosition;
        }

        public int getTimeMillisec()
        {
            return this.timeMillisec;
        }

        public void setTimeMillisec(int timeMillisec )
        {
            this.timeMillisec = timeMillisec;
        }

        /// <summary>
        /// Filled only from JSON; no setter exists, so it stays false unless the server sends it.
        /// </summary>
        public bool BehChanged()
        {
            return behChanged;
        }

        public int getBehaviour()
        {
            return behavior;
        }

        public double getBonus()
        {
            return bonus;
        }

        public bool getBonusActived()
        {
            return bonusActivated;
        }

    }
}
