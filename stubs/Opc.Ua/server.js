// Test server for the Opc.Ua stand-in: node-opcua's own OPC UA server on this machine.
// node server.js PORT [--user NAME:PASSWORD] Plant/Temp=Double Plant/Counts=Int32[3] Plant/Running=Boolean
// Objects and variables go into the server's own namespace with string node ids (ns=1;s=Plant.Temp),
// each variable holding a value of its type. Prints its endpoint and certificate path when ready.
const opcua = require("node-opcua");

const [port, ...args] = process.argv.slice(2);
const user = args[0] === "--user" ? args.splice(0, 2)[1].split(":") : null;
const samples = { Boolean: true, String: "text", DateTime: new Date(), LocalizedText: "text", ByteString: Buffer.from("text") };

(async () => {
    const server = new opcua.OPCUAServer({
        port: Number(port),
        allowAnonymous: !user,
        userManager: user ? { isValidUser: (name, password) => name === user[0] && password === user[1] } : undefined,
        securityModes: [opcua.MessageSecurityMode.None, opcua.MessageSecurityMode.Sign, opcua.MessageSecurityMode.SignAndEncrypt],
        securityPolicies: [opcua.SecurityPolicy.None, opcua.SecurityPolicy.Basic256Sha256]
    });
    await server.initialize();
    const addressSpace = server.engine.addressSpace;
    const namespace = addressSpace.getOwnNamespace();
    const objects = {};
    for (const arg of args) {
        const [, path, type, length] = arg.match(/^(.+)=(\w+)(?:\[(\d+)\])?$/);
        const names = path.split("/");
        let parent = addressSpace.rootFolder.objects;
        for (let i = 1; i < names.length; i++) {
            const id = names.slice(0, i).join(".");
            parent = objects[id] = objects[id] || namespace.addObject({ organizedBy: parent, browseName: names[i - 1], nodeId: "s=" + id });
        }
        const dataType = opcua.DataType[type];
        const sample = type in samples ? samples[type] : 7;
        namespace.addVariable({
            componentOf: parent,
            browseName: names[names.length - 1],
            nodeId: "s=" + names.join("."),
            dataType: type,
            valueRank: length ? 1 : -1,
            arrayDimensions: length ? [Number(length)] : undefined,
            value: new opcua.Variant({
                dataType,
                arrayType: length ? opcua.VariantArrayType.Array : opcua.VariantArrayType.Scalar,
                value: length ? Array(Number(length)).fill(sample) : sample
            })
        });
    }
    await server.start();
    console.log("endpoint " + server.getEndpointUrl());
    console.log("certificate " + server.certificateFile);
})().catch((err) => {
    console.error(err);
    process.exit(1);
});
