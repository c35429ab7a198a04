# Builds the backend stand-in, the program and its tests into bin/; `make test` also runs the tests.
FFMPEG = libavformat libavcodec libavutil

all: bin/libDorveRioBackend.so
	xbuild /nologo /v:minimal tests/FileCam_Console.Tests.csproj

bin/libDorveRioBackend.so: stubs/DorveRioBackend.c
	mkdir -p bin
	gcc -shared -fPIC -O2 -o $@ $< $$(pkg-config --cflags --libs $(FFMPEG)) -lpthread

test: all
	HOME=$$(mktemp -d) MONO_IOMAP=all xvfb-run -a nunit-console -nologo -noresult bin/FileCam_Console.Tests.dll

.PHONY: all test
