function soma(primeiro, segundo) { return primeiro + segundo; }
