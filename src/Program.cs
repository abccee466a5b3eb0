namespace vjoin {
    class Program {
        static void Main(string[] args) {
            var vjoin = new Vjoin(args);
        }
    }
}
